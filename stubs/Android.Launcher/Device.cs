// Stand-in for what Android does around the app (the platform can't run here): it starts the
// activity the app declares as its launcher on a main thread of its own, and delivers Back, app
// links, pause/resume and activity results to it as Android delivers them.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Launcher
{
    public sealed partial class Device
    {
        private readonly Thread _mainThread;

        /// <summary>Set once the main thread's loop has ended.</summary>
        private readonly ManualResetEventSlim _ended = new ManualResetEventSlim();

        private Device(Assembly app)
        {
            var started = new ManualResetEventSlim();
            _mainThread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                Looper = Looper.MyLooper();
                started.Set();
                try
                {
                    Looper.Loop();
                }
                catch (Exception ex)
                {
                    // As Android's handler of uncaught exceptions: the trace, then the app ends.
                    Console.Error.WriteLine("FATAL EXCEPTION: main\n" + ex);
                    Crash = ex;
                    Crashed?.Invoke(ex);
                }
                finally
                {
                    _ended.Set();
                }
            }) { Name = "main", IsBackground = true };
            _mainThread.Start();
            started.Wait();
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity = Run(() =>
            {
                var activity = (Activity)Activator.CreateInstance(launcher);
                activity.Intent = new Intent("android.intent.action.MAIN");
                activity.PerformCreate(null);
                activity.PerformResume();
                return activity;
            });
        }

        public Looper Looper { get; private set; }

        /// <summary>The exception that nobody caught on the main thread and that ended the app; null while it runs.</summary>
        private Exception Crash { get; set; }

        /// <summary>Raised on the main thread when an exception that nobody caught ends the app.</summary>
        public event Action<Exception> Crashed;

        public Activity Activity { get; }

        /// <summary>Launches the app's launcher activity.</summary>
        public static Device Launch(Assembly app) => new Device(app);

        /// <summary>Runs the action on the main thread and gives its result.</summary>
        public T Run<T>(Func<T> action)
        {
            if (Thread.CurrentThread == Looper.Thread)
                return action();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                new Handler(Looper).Post(() =>
                {
                    try
                    {
                        result = action();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                WaitHandle.WaitAny(new[] { done.WaitHandle, _ended.WaitHandle });
                if (!done.IsSet)
                    throw new InvalidOperationException("The app has stopped: " + Crash?.Message, Crash);
            }
            if (error != null)
                throw new InvalidOperationException("The main thread failed: " + error.Message, error);
            return result;
        }

        public void Run(Action action) => Run(() =>
        {
            action();
            return 0;
        });

        /// <summary>Checks the condition on the main thread until it holds; false when time runs out.</summary>
        public bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!Run(condition))
            {
                if (DateTime.UtcNow > until)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        public void Back() => Run(() => Activity.OnBackPressed());

        public void OpenLink(string uri) => Run(() => Activity.PerformNewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri))));

        public void Pause() => Run(() => Activity.PerformPause());

        public void Resume() => Run(() => Activity.PerformResume());

        public void DeliverActivityResult(int requestCode, Result resultCode, Intent data) =>
            Run(() => Activity.PerformActivityResult(requestCode, resultCode, data));

        public void Quit() => Looper.Quit();
    }
}
