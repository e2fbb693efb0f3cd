// Stand-in for Android.App's Activity, ListActivity and Application: content views in a window, and the lifecycle callbacks the activity manager runs.
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.App
{
    [Register("android/app/Activity")]
    public class Activity : ContextWrapper
    {
        internal const int Destroyed = -1;
        internal const int Initialized = 0;
        internal const int Created = 1;
        internal const int Started = 2;
        internal const int Resumed = 3;
        private bool _stopped;

        /// <summary>
        /// The base context is null here; on Android the framework attaches the real one before
        /// OnCreate.
        /// </summary>
        public Activity() : base(null)
        {
            Window = new Window(this);
        }

        /// <summary>
        /// Both arguments are ignored here; in Xamarin.Android this constructor wraps an existing
        /// Java object instead of making a new activity.
        /// </summary>
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        public Intent Intent { get; set; }

        public Application Application => Device.Application;

        public Window Window { get; }

        public View CurrentFocus => Window.CurrentFocus;

        public bool IsFinishing { get; private set; }

        // Where the activity is in its lifecycle (Created, Started, Resumed, Destroyed).
        internal int State { get; private set; }

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(this, layoutResID);

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)Window.FindViewById(id);

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            ActivityManager.Finish(this);
        }

        // Finishes this activity and the ones below it in the task.
        public void FinishAffinity()
        {
            var stack = ActivityManager.Stack;
            foreach (var activity in stack.Take(stack.IndexOf(this) + 1).Reverse().ToList())
            {
                activity.Finish();
            }
        }

        /// <summary>
        /// Does nothing in this stub; Android uses these resources as the enter and exit animations
        /// of the pending transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        /// <summary>
        /// Empty here; on Android it resumes an enter transition that was postponed.
        /// </summary>
        public void StartPostponedEnterTransition()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void PerformCreate()
        {
            State = Created;
            // Always passes a null bundle here, while Android passes the saved state when an
            // activity is recreated.
            OnCreate(null);
            DispatchFragmentState(Created);
        }

        internal void PerformStart()
        {
            if (_stopped)
            {
                OnRestart();
            }
            State = Started;
            OnStart();
            DispatchFragmentState(Started);
        }

        internal void PerformResume()
        {
            State = Resumed;
            OnResume();
            DispatchFragmentState(Resumed);
        }

        internal void PerformPause()
        {
            DispatchFragmentState(Started);
            State = Started;
            OnPause();
        }

        internal void PerformStop()
        {
            DispatchFragmentState(Created);
            State = Created;
            _stopped = true;
            OnStop();
        }

        internal void PerformDestroy()
        {
            DispatchFragmentState(Destroyed);
            State = Destroyed;
            OnDestroy();
            Dialog.CloseAllOf(this);
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal virtual void DispatchFragmentState(int state)
        {
        }
    }

    // An activity showing a list: the content's android:id/list ListView, or one made for it.
    [Register("android/app/ListActivity")]
    public class ListActivity : Activity
    {
        public ListView ListView
        {
            get
            {
                var list = FindViewById<ListView>(Android.Resource.Id.List);
                if (list == null)
                {
                    list = new ListView(this) { Id = Android.Resource.Id.List };
                    SetContentView(list);
                }
                list.ItemClickListener ??= (l, v, position, id) => OnListItemClick(l, v, position, id);
                return list;
            }
        }

        public IListAdapter ListAdapter
        {
            get => ListView.Adapter;
            set => ListView.Adapter = value;
        }

        protected virtual void OnListItemClick(ListView l, View v, int position, long id)
        {
        }
    }

    [Register("android/app/Application")]
    public class Application : ContextWrapper
    {
        private static Application _fallback;

        public Application() : base(null)
        {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(null)
        {
        }

        // The running app's Application (a bare one before the device starts an app).
        public static global::Android.Content.Context Context => Device.Application ?? (_fallback ??= new Application());

        public virtual void OnCreate()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public string Icon { get; set; }

        public string RoundIcon { get; set; }

        public bool NoHistory { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }

        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }
    }
}

namespace Android
{
    // The framework's own resource ids (android.R).
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 0x0102002c;
            public const int Content = 0x01020002;
            public const int List = 0x0102000a;
            public const int Message = 0x0102000b;
            public const int Text1 = 0x01020014;
            public const int Title = 0x01020016;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
        }

        public static class Style
        {
            public const int ThemeDialog = 0x01030008;
        }
    }
}
