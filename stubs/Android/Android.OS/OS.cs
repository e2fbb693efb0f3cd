// Stand-in for Android.OS: Bundle, Build.VERSION, IBinder, and the main Looper (one UI thread with a SynchronizationContext).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;
using AndroidStandIn;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            if (other != null)
            {
                foreach (var pair in other._values)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
        }

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public void PutInt(string key, int value) => _values[key] = value;

        public void PutString(string key, string value) => _values[key] = value;

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public int GetInt(string key, int defaultValue = 0) => Get(key) is int value ? value : defaultValue;

        public string GetString(string key) => Get(key) as string;

        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool value ? value : defaultValue;

        public override string ToString() => "Bundle[" + string.Join(", ", _values) + "]";
    }

    public enum BuildVersionCodes
    {
        N = 24,
        O = 26,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at Tiramisu (33) here, while Android reports the API level of the device it
            /// runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    // The main looper: a thread that runs posted actions in order, with a SynchronizationContext that posts to it.
    public sealed class Looper : Java.Lang.Object
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pending;
        private long _lastRunTicks;

        private Looper()
        {
            // A background thread started when MainLooper is created, unlike Android's main
            // looper, which runs on the process's main thread.
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public static Looper MainLooper { get; } = new Looper();

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        internal void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        // True when nothing is queued or running and the last action ended at least quietMs ago.
        internal bool IsIdle(int quietMs)
        {
            return Volatile.Read(ref _pending) == 0 && Environment.TickCount64 - Interlocked.Read(ref _lastRunTicks) >= quietMs;
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception from an action is reported and the loop goes on with the next
                    // one, while on Android an uncaught exception on the main thread ends the
                    // process.
                    Device.ReportUncaught(e);
                }
                finally
                {
                    Interlocked.Exchange(ref _lastRunTicks, Environment.TickCount64);
                    Interlocked.Decrement(ref _pending);
                }
            }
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
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                Device.RunOnUiThread(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
