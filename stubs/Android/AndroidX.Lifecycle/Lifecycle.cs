// Stand-in for AndroidX.Lifecycle's process lifecycle: observers' [Lifecycle.Event.OnStart]/[OnStop] methods run when the app comes to the foreground or goes to the background.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public interface ILifecycleObserver : IJavaObject
    {
    }

    public interface ILifecycleOwner : IJavaObject
    {
        Lifecycle Lifecycle { get; }
    }

    public abstract class Lifecycle : Java.Lang.Object
    {
        private readonly List<ILifecycleObserver> _observers = new List<ILifecycleObserver>();

        internal Lifecycle()
        {
        }

        /// <summary>
        /// Only records the observer in this stub; the AndroidX lifecycle also brings a new
        /// observer up to the current state at once, so an app already in the foreground gets its
        /// OnStart call right away.
        /// </summary>
        public void AddObserver(ILifecycleObserver observer) => _observers.Add(observer);

        internal void RemoveObservers() => _observers.Clear();

        // Calls each observer's methods marked with the event's attribute.
        internal void Dispatch(Type eventAttribute)
        {
            foreach (var observer in _observers.ToList())
            {
                var methods = observer.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsDefined(eventAttribute, true));
                foreach (var method in methods)
                {
                    AndroidStandIn.Device.Invoke(() => method.Invoke(observer, null));
                }
            }
        }

        public sealed class Event : Java.Lang.Object
        {
            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStartAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStopAttribute : Attribute
            {
            }
        }
    }

    public sealed class ProcessLifecycleOwner : Java.Lang.Object, ILifecycleOwner
    {
        private static readonly ProcessLifecycleOwner Instance = new ProcessLifecycleOwner();

        private ProcessLifecycleOwner()
        {
        }

        public Lifecycle Lifecycle { get; } = new ProcessLifecycle();

        public static ILifecycleOwner Get() => Instance;

        private sealed class ProcessLifecycle : Lifecycle
        {
        }
    }
}
