// Stand-in for Plugin.CurrentActivity (not served here): keeps the activity it was given.
namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        object Activity { get; }

        void Init(object activity, object bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public object Activity { get; private set; }

            public void Init(object activity, object bundle) => Activity = activity;
        }
    }
}
