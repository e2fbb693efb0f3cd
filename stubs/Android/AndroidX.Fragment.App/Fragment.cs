// Stand-in for AndroidX.Fragment.App's Fragment and FragmentActivity: a fragment follows its host's lifecycle and puts its view into its container.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/Fragment")]
    public class Fragment : Java.Lang.Object
    {
        internal const int Initialized = 0;
        internal const int Created = 1;
        internal const int Started = 2;
        internal const int Resumed = 3;
        private FragmentManager _childFragmentManager;

        public Fragment()
        {
        }

        public FragmentActivity Activity => Manager?.HostActivity;

        public Context Context => Activity;

        public View View { get; private set; }

        public string Tag { get; private set; }

        public bool IsAdded => Manager != null;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public FragmentManager ChildFragmentManager => _childFragmentManager ??= new FragmentManager(null, this);

        internal FragmentManager Manager { get; private set; }

        internal ViewGroup Container { get; private set; }

        internal int State { get; private set; }

        // The highest state the fragment may reach (a pager keeps its non-current pages started, not resumed).
        internal int MaxState { get; set; } = Resumed;

        /// <summary>
        /// This is empty because the stub runs no transitions, whereas in the library it holds back
        /// the enter transition until StartPostponedEnterTransition.
        /// </summary>
        public void PostponeEnterTransition()
        {
        }

        public void StartPostponedEnterTransition()
        {
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        internal void Attach(FragmentManager manager, ViewGroup container, string tag)
        {
            Manager = manager;
            Container = container;
            Tag = tag;
        }

        // Runs the lifecycle callbacks from the current state up or down to the target (capped by MaxState).
        internal void MoveToState(int target)
        {
            target = Math.Min(target, MaxState);
            while (State < target)
            {
                switch (State)
                {
                    case Initialized:
                        OnAttach(Context);
                        // Saved state is always null here, so a fragment never gets a Bundle back
                        // the way a restored one would in the library.
                        OnCreate(null);
                        View = OnCreateView(LayoutInflater, Container, null);
                        if (View != null)
                        {
                            View.IsFragmentView = true;
                            Container?.AddView(View);
                            OnViewCreated(View, null);
                        }
                        State = Created;
                        break;
                    case Created:
                        OnStart();
                        State = Started;
                        break;
                    default:
                        OnResume();
                        State = Resumed;
                        break;
                }
                _childFragmentManager?.DispatchState(State);
            }
            while (State > target)
            {
                _childFragmentManager?.DispatchState(State - 1);
                switch (State)
                {
                    case Resumed:
                        OnPause();
                        State = Started;
                        break;
                    case Started:
                        OnStop();
                        State = Created;
                        break;
                    default:
                        if (View != null)
                        {
                            OnDestroyView();
                            (View.Parent as ViewGroup)?.RemoveView(View);
                            View = null;
                        }
                        OnDestroy();
                        OnDetach();
                        State = Initialized;
                        break;
                }
            }
        }

        internal void Detach()
        {
            // Detaching runs every callback down to OnDetach, whereas the library keeps a fragment
            // removed onto the back stack created and calls only OnDestroyView.
            MoveToState(Initialized);
            Manager = null;
            Container = null;
        }
    }

    [Register("androidx/fragment/app/FragmentActivity")]
    public class FragmentActivity : ComponentActivity
    {
        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this, null);
        }

        public FragmentManager SupportFragmentManager { get; }

        // Back pops the fragment back stack first, then finishes.
        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                SupportFragmentManager.PopBackStackImmediate();
                return;
            }
            base.OnBackPressed();
        }

        // As on Android, resuming runs the fragment transactions still pending.
        protected override void OnResume()
        {
            base.OnResume();
            SupportFragmentManager.ExecutePendingTransactions();
        }

        internal override void DispatchFragmentState(int state) => SupportFragmentManager.DispatchState(Math.Max(state, Fragment.Initialized));
    }

    public class ComponentActivity : Activity
    {
    }
}
