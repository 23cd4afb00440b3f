// Stand-in for AndroidX Browser's custom tabs (a browser part that is not rebuilt): launching a
// URL is logged as the browser would be asked to open it.
using System;
using Android.Content;

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent()
        {
        }

        public Intent Intent { get; } = new Intent(Intent.ActionView);

        public void LaunchUrl(Context context, Android.Net.Uri url) => Console.WriteLine("[device] custom tab " + url);

        public class Builder : Java.Lang.Object
        {
            public Builder SetToolbarColor(int color) => this;

            public Builder EnableUrlBarHiding() => this;

            public CustomTabsIntent Build() => new CustomTabsIntent();
        }
    }
}
