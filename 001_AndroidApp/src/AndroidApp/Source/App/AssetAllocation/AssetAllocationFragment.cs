/*
 * Hosts the asset allocation screen: a toolbar with a close button, a tab strip, and a lockable
 * view pager whose pages come from the view model's tab view models. The view model is resolved in
 * the constructor from a lifetime scope, so it exists before any view is built; it is released
 * when OnDestroy disposes the scope. OnViewCreated must set up the toolbar and tabs before calling
 * SetTabViewModels, which uses the tab layout and adapter without null checks. Page changes flow
 * through a page-change listener into the view model, and the bottom navigation buttons are
 * forwarded to the view model as well.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using Autofac;
using Google.Android.Material.Tabs;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.Base;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using AndroidApp.Source.Util;
using App = Android.App.Application;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace AndroidApp.Source.App.AssetAllocation
{
    public class AssetAllocationFragment : BaseNavBarFragment
    {
        private AssetAllocationViewModel _viewModel;
        private Toolbar _toolbar;
        private TabLayout _tabLayout;
        private AssetAllocationTabAdapter _tabAdapter;
        private LockableViewPager _viewPager;
        private readonly TabSelectedListener _onTabSelectedHandler;
        private readonly ILifetimeScope _scope;

        private readonly System.Reactive.Disposables.CompositeDisposable _disposable =
            new System.Reactive.Disposables.CompositeDisposable();

        public AssetAllocationFragment()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
            _viewModel = _scope.Resolve<AssetAllocationViewModel>();
            // Forwards the selected page index to the view model; the listener is attached to the
            // pager only once the tabs are built.
            _onTabSelectedHandler = new TabSelectedListener(page => _viewModel.HandlePageSelected(page), _tabLayout);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(null);
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.Fragment_AssetAllocation, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The entry transition waits until branding reaches the toolbar; SetBranding starts it
            // only when the base branding call returns non-null, and otherwise it stays postponed.
            PostponeEnterTransition();
            DismissAction = _viewModel.HandleCloseButtonPressed;
            SetUpToolbar(view);
            SetUpTabs(view);
            _viewModel.ViewDidShow();
            BaseNavBarActivity.SetButtonLabels(Activity);
            SetTabViewModels(_viewModel.TabViewModels);

            SubscribeToViewModel();
            base.OnViewCreated(view, savedInstanceState);
        }

        /// <summary>
        /// Lets the hosting activity route the view model's navigation events into its own
        /// composite; nothing is subscribed when the view model is null.
        /// </summary>
        public override void SubscribeToNavEvent(System.Reactive.Disposables.CompositeDisposable disposable, Action<NavigationViewModel.NavigationEventData> nav)
        {
            _viewModel?.NavEvent.ObserveOnCurrentThread().SafeSubscribe(nav).AddToCompositeDisposable(disposable);
        }
        
        public override void OnDestroyView()
        {
            // Listeners and subscriptions tied to the view end with the view; OnDestroy repeats
            // this cleanup and then disposes the scope.
            _viewPager?.RemoveOnPageChangeListener(_onTabSelectedHandler);
            _disposable.Clear();
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            _viewPager.RemoveOnPageChangeListener(_onTabSelectedHandler);
            _toolbar?.SetOnClickListener(null);
            _disposable.Clear();
            _scope.Dispose();
            
            base.OnDestroy();
        }
        
        private void SetUpToolbar(View view)
        {
            _toolbar = view.FindViewById<Toolbar>(Resource.Id.Fragment_AssetAllocation_Toolbar);
            if (_toolbar == null) { return; }
            
            _toolbar.Title = AssetAllocationViewModel.ToolbarTitle;
            _toolbar.SetNavigationIcon(Resource.Drawable.ic_close_button);
            _toolbar.NavigationContentDescription = AssetAllocationViewModel.CloseButtonAccessibilityString;
            
            (Activity as AndroidX.AppCompat.App.AppCompatActivity)?.SetSupportActionBar(_toolbar);
        }

        private void SetUpTabs(View view)
        {
            _viewPager = view.FindViewById<LockableViewPager>(Resource.Id.Fragment_AssetAllocation_ViewPager);
            if (_viewPager == null) { return; }

            _tabLayout = view.FindViewById<TabLayout>(Resource.Id.Fragment_AssetAllocation_TabLayout);
            if (_tabLayout == null) { return; }
            
            // ShouldDisplayTabs drives both settings, so hiding the tab strip also stops the pager
            // from being swiped between pages.
            _tabLayout.Visibility = AssetAllocationViewModel.ShouldDisplayTabs ? ViewStates.Visible : ViewStates.Gone;
            _viewPager.ScrollEnabled = AssetAllocationViewModel.ShouldDisplayTabs;

            _tabAdapter = new AssetAllocationTabAdapter(ChildFragmentManager);

            // Keeps up to two pages on each side of the current one alive instead of recreating
            // them.
            _viewPager.OffscreenPageLimit = 2;
            _viewPager.Adapter = _tabAdapter;
            // Builds the tabs from the pager's adapter and takes each tab's text from the
            // adapter's page titles.
            _tabLayout.SetupWithViewPager(_viewPager);
        }

        private void SubscribeToViewModel()
        {
            _viewModel.PartnerBrand
                .ObserveOnCurrentThread()
                .SafeSubscribe(brand =>
                {
                    SetBranding(_toolbar, brand);
                })
                .AddToCompositeDisposable(_disposable);
        }
        
        public override void OnDashboardNavButtonPressed()
        {
            _viewModel.HandleDashboardButtonPressed();
        }

        public override void OnInvestmentsNavButtonPressed()
        {
            _viewModel.HandleInvestmentsButtonPressed();
        }

        public override void OnPlanningNavButtonPressed()
        {
            _viewModel.HandlePlanningButtonPressed();
        }

        private void SetBranding(Toolbar toolBar, IBrand iBrand)
        {
            if (base.SetBranding(toolBar, iBrand) == null) { return; }
            
            StartPostponedEnterTransition();
        }

        private void SetTabViewModels(List<IViewModel> vms)
        {
            // The tab strip and the adapter are both emptied first, so a repeated call rebuilds
            // the pages instead of appending to them.
            _tabLayout.RemoveAllTabs();
            _tabAdapter.Clear();
            _tabAdapter.CreateTabs(vms);
            _viewPager?.Adapter?.NotifyDataSetChanged();
            // The first page is selected without animation before the listener is added, so that
            // reset is not reported to the view model.
            _viewPager?.SetCurrentItem(0, false);
            _viewPager?.AddOnPageChangeListener(_onTabSelectedHandler);
        }
    }
}
