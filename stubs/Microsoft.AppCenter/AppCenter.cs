// Stand-in for Microsoft.AppCenter (Analytics, Crashes, Distribute), an outside analytics and
// crash service that is not rebuilt: what the app tracks is logged on the console.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) =>
            Console.WriteLine("[appcenter] started " + string.Join(", ", services.Select(s => s.Name)));
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name) => Console.WriteLine("[appcenter] event " + name);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception) => Console.WriteLine("[appcenter] error " + exception);
    }
}

namespace Microsoft.AppCenter.Distribute
{
    public static class Distribute
    {
    }
}
