// Stand-in for Android's activity manager: one task of activities, launched from intents, with their lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Lifecycle;

namespace AndroidStandIn
{
    /// <summary>
    /// The task is one list whose last entry is the top activity, and each activity is driven
    /// through create, start, resume, pause, stop and destroy; a count of started activities sends
    /// ON_START and ON_STOP to ProcessLifecycleOwner as it moves between 0 and 1.
    /// </summary>
    internal static class ActivityManager
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        private static int _startedCount;

        internal static Activity Top => Stack.LastOrDefault();

        // Another app (browser, dialer, store) is in front of the app's task until the user's back.
        internal static bool OutsideAppShowing { get; private set; }

        // Activities start asynchronously, as on Android: after the current UI callback returns.
        internal static void StartActivity(Intent intent)
        {
            Looper.MainLooper.Post(() => Launch(intent));
        }

        internal static void Finish(Activity activity)
        {
            Looper.MainLooper.Post(() => FinishNow(activity));
        }

        internal static void Background()
        {
            var top = Top;
            if (top == null)
            {
                return;
            }
            Pause(top);
            Stop(top);
        }

        internal static void Foreground()
        {
            OutsideAppShowing = false;
            var top = Top;
            if (top == null)
            {
                return;
            }
            StartOrRestart(top);
            Resume(top);
        }

        // The process ends: every activity is destroyed, top first.
        internal static void KillProcess()
        {
            // A real process kill runs no callbacks; here each activity still gets its stop and
            // destroy calls.
            while (Top != null)
            {
                var activity = Top;
                Stack.Remove(activity);
                Destroy(activity);
            }
            _startedCount = 0;
            OutsideAppShowing = false;
        }

        private static void Launch(Intent intent)
        {
            var type = intent.ComponentType ?? Resolve(intent);
            if (type == null)
            {
                Device.RecordOutside(intent);
                OutsideAppShowing = Top != null;
                Background();
                return;
            }
            // There is only one task: NewTask alone and singleInstance never open a separate task
            // as they do on Android.
            var launchMode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? LaunchMode.Multiple;
            var flags = intent.Flags;
            var previous = Top;
            if (previous != null && previous.State == Activity.Resumed)
            {
                Pause(previous);
            }

            var removed = new List<Activity>();
            Activity reused = null;
            var existing = Stack.LastOrDefault(a => a.GetType() == type);
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
            {
                removed.AddRange(Stack);
            }
            else if (existing != null && (flags.HasFlag(ActivityFlags.ClearTop) || launchMode == LaunchMode.SingleTask))
            {
                removed.AddRange(Stack.Skip(Stack.IndexOf(existing) + 1));
                if (flags.HasFlag(ActivityFlags.SingleTop) || launchMode != LaunchMode.Multiple)
                {
                    reused = existing;
                }
                else
                {
                    removed.Add(existing);
                }
            }
            else if (previous != null && previous.GetType() == type && (flags.HasFlag(ActivityFlags.SingleTop) || launchMode == LaunchMode.SingleTop))
            {
                reused = previous;
            }

            foreach (var activity in removed)
            {
                Stack.Remove(activity);
                if (activity != previous)
                {
                    Destroy(activity);
                }
            }

            if (reused != null)
            {
                StartOrRestart(reused);
                reused.PerformNewIntent(intent);
                Resume(reused);
            }
            else
            {
                var activity = (Activity)Device.CreateInstance(type);
                activity.Intent = intent;
                Stack.Add(activity);
                activity.PerformCreate();
                if (!activity.IsFinishing)
                {
                    StartOrRestart(activity);
                    Resume(activity);
                }
            }

            if (previous != null && previous != Top)
            {
                var noHistory = previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true || previous.Intent?.Flags.HasFlag(ActivityFlags.NoHistory) == true;
                if (removed.Contains(previous) || noHistory)
                {
                    Stack.Remove(previous);
                    Destroy(previous);
                }
                else
                {
                    Stop(previous);
                }
            }
        }

        // An intent without a class goes to the activity whose [IntentFilter] takes its action and URI; none means outside the app.
        internal static Type Resolve(Intent intent)
        {
            // Categories and MIME types are not matched, and an intent without a URI always counts
            // as outside the app.
            var uri = intent.Data;
            if (Device.AppAssembly == null || uri == null)
            {
                return null;
            }
            return Device.AppAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
                f.Actions.Contains(intent.Action) &&
                (f.DataScheme == null || f.DataScheme == uri.Scheme) &&
                (f.DataHost == null || f.DataHost == uri.Host)));
        }

        private static void FinishNow(Activity activity)
        {
            if (!Stack.Contains(activity))
            {
                return;
            }
            var wasTop = activity == Top;
            Pause(activity);
            Stack.Remove(activity);
            if (wasTop && Top != null)
            {
                StartOrRestart(Top);
                Resume(Top);
            }
            Destroy(activity);
        }

        private static void StartOrRestart(Activity activity)
        {
            if (activity.State >= Activity.Started)
            {
                return;
            }
            activity.PerformStart();
            _startedCount++;
            if (_startedCount == 1)
            {
                ProcessLifecycleOwner.Get().Lifecycle.Dispatch(typeof(Lifecycle.Event.OnStartAttribute));
            }
        }

        private static void Resume(Activity activity)
        {
            if (activity.State == Activity.Started)
            {
                activity.PerformResume();
            }
        }

        private static void Pause(Activity activity)
        {
            if (activity.State == Activity.Resumed)
            {
                activity.PerformPause();
            }
        }

        private static void Stop(Activity activity)
        {
            Pause(activity);
            if (activity.State != Activity.Started)
            {
                return;
            }
            activity.PerformStop();
            _startedCount--;
            if (_startedCount == 0)
            {
                // ON_STOP goes out at once, without the short delay Android's
                // ProcessLifecycleOwner waits first.
                ProcessLifecycleOwner.Get().Lifecycle.Dispatch(typeof(Lifecycle.Event.OnStopAttribute));
            }
        }

        private static void Destroy(Activity activity)
        {
            Stop(activity);
            if (activity.State != Activity.Destroyed)
            {
                activity.PerformDestroy();
            }
        }
    }
}
