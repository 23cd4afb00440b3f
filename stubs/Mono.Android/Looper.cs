// Stand-in for Android's main thread (Android.OS.Looper and Handler): one thread runs the posted
// messages in order, and awaits made on it continue on it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        [ThreadStatic]
        private static Looper _current;

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        private Looper()
        {
            Thread = Thread.CurrentThread;
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        /// <summary>Runs whenever the queue has been emptied.</summary>
        public event Action Idle;

        public static Looper MyLooper() => _current;

        /// <summary>Makes the calling thread the main thread.</summary>
        public static void PrepareMainLooper()
        {
            MainLooper = _current = new Looper();
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
        }

        /// <summary>Runs the messages of the calling thread's looper until it quits. An exception that a
        /// message doesn't catch ends the loop and leaves it, as on Android, where it ends the app.</summary>
        public static void Loop()
        {
            var looper = _current ?? throw new InvalidOperationException("No Looper; Looper.PrepareMainLooper() wasn't called on this thread.");
            try
            {
                while (looper._queue.TryTake(out var message, Timeout.Infinite))
                {
                    message();
                    if (looper._queue.Count == 0)
                        looper.Idle?.Invoke();
                    if (looper._queue.IsAddingCompleted && looper._queue.Count == 0)
                        break;
                }
            }
            finally
            {
                looper.Quit();
            }
        }

        public void Quit() => _queue.CompleteAdding();

        internal bool Post(Action message)
        {
            if (_queue.IsAddingCompleted)
                return false;
            _queue.Add(message);
            return true;
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _looper.Thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action) => _looper.Post(action);
    }
}
