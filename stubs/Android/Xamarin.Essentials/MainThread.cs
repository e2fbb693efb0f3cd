// Stand-in for Xamarin.Essentials.MainThread: runs actions on the main looper's thread.
using System;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => Looper.MainLooper.IsCurrentThread;

        // Runs at once when already on the main thread, as Essentials does; otherwise queues it there.
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Looper.MainLooper.Post(action);
        }
    }
}
