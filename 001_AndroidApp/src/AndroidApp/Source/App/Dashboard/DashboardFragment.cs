/*
 * Hosts the dashboard screen: it builds the view hierarchy, binds each view model observable to a
 * widget, and forwards taps to the view model. OnCreateView wraps the inflated layout in a
 * HighlightableLayout that becomes the fragment's root. It then finds the child views, attaches
 * the balance header and card list, and only after that wires click handlers and subscriptions,
 * because those callbacks touch the views. Every subscription goes into one CompositeDisposable,
 * and the view model lives in a child lifetime scope; OnDestroy releases both. Branding arrives as
 * an observable value, recolors the header and cards, and releases the enter transition that
 * OnViewCreated postponed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.App.Dashboard.CardItems;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.App;
using Autofac;
using Google.Android.Material.AppBar;
using Google.Android.Material.BottomSheet;
using Shared.Source.App.Dashboard;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Shared.Source.App.Base;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.App.Dashboard.Cards.ActivityHistory;
using BalanceBrand = AndroidApp.Source.Util.BrandingHelper.Brand;
using Orientation = Android.Content.Res.Orientation;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AndroidApp.Source.App.Dashboard
{
    public class DashboardFragment : BaseNavBarFragment
    {
        /// <summary>
        /// Fraction of the app bar's total scroll range (0 to 1) at or above which the balance date
        /// and caret fade out; 0.1 means they hide after the bar is a tenth collapsed.
        /// </summary>
        private const float PercentageToHideBalanceDetails = .1f;

        private readonly string _tag = typeof(DashboardViewModel).FullName;
        private readonly DashboardViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private readonly DashboardRecyclerAdapter _recyclerAdapter = new DashboardRecyclerAdapter();
        
        private AppCompatTextView _profileTextView;
        private AppCompatImageButton _profileIcon;
        private View _profileButtonContainer;
        private Toolbar _toolbar;
        private CollapsingToolbarLayout _collapsingToolbar;
        private AppBarLayout _appBarLayout;
        private BalanceView _balanceView;
        private AppCompatTextView _disclosuresTermsAndConditionsButton;
        private AppCompatTextView _disclosuresPhoneNumberButton;
        private RecyclerView _recyclerView;
        private readonly ILifetimeScope _scope;
        private CardHighlighter _highlighter;

        public DashboardFragment()
        {
            // The view model comes from a child scope of the app container, so disposing _scope in
            // OnDestroy also ends whatever that scope created for this fragment.
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
            _viewModel = _scope.Resolve<DashboardViewModel>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            View view = inflater.Inflate(Resource.Layout.fragment_dashboard, container, false);
            // The inflated layout becomes a child of this wrapper, and the wrapper is what
            // OnCreateView returns, so the highlighter can see touches before any card does.
            HighlightableLayout highlightable = new HighlightableLayout(view);

            // All lookups run against the wrapper; the click handlers and subscriptions further
            // down need these fields to be filled first.
            GetViews(highlightable);

            // Setup Balance View
            _balanceView = new BalanceView(view);
            // BalanceView receives every app bar offset change so it can fade the date and caret
            // as the header collapses.
            _appBarLayout.AddOnOffsetChangedListener(_balanceView);

            _appBarLayout.ContentDescription = DashboardViewModel.VestedBalanceButtonAccessibilityString;

            _recyclerView.SetAdapter(_recyclerAdapter);

            // False tells RecyclerView that adapter changes may change its own size, so it
            // re-measures when new cards arrive.
            _recyclerView.HasFixedSize = false;

            // The highlighter is given to the adapter here, before SubscribeToViewModel can
            // deliver cards, so retirement outlook cells receive it when they are first bound.
            SetUpCardHighlighter(highlightable);

            SetUserActionHandlers();
            // This must run after _balanceView is created, because the caret and date
            // subscriptions call into it straight away.
            SubscribeToViewModel();

            BaseNavBarActivity.SetButtonLabels(Activity);

            return highlightable;
        }

        public override void SubscribeToNavEvent(
            CompositeDisposable disposable, 
            Action<NavigationViewModel.NavigationEventData> nav)
        {
            if (_viewModel == null)
            {
                return;
            }

            // Take(1) forwards only the next navigation event and then ends the subscription. The
            // subscription goes into the caller's disposable, so the caller controls how long it
            // lives.
            _viewModel.NavEvent.Take(1).ObserveOnCurrentThread().SafeSubscribe(nav).AddToCompositeDisposable(disposable);
            // This is called after subscribing, so a navigation event the view model raises
            // synchronously from ViewDidReturn still reaches nav.
            _viewModel.ViewDidReturn();
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The enter transition stays held until SetBranding applies a BalanceBrand and calls
            // StartPostponedEnterTransition, so the screen does not appear in its default colors.
            PostponeEnterTransition();

            _viewModel.ViewDidShow();

            (Activity as AppCompatActivity)?.SetSupportActionBar(_toolbar);

            // BalanceAmount is shown as the collapsing toolbar's title, so these two styles decide
            // how the amount looks when the bar is expanded and when it is collapsed.
            _collapsingToolbar.SetExpandedTitleTextAppearance(Resource.Style.DashboardBalanceAmountExpandedText);
            _collapsingToolbar.SetCollapsedTitleTextAppearance(Resource.Style.DashboardBalanceAmountCollapsedText);

            base.OnViewCreated(view, savedInstanceState);
        }

        public override void OnDestroy()
        {
            // Subscriptions are cleared first so no view model callback touches views after the
            // click handlers are removed and the scope is disposed.
            _disposable.Clear();
            ClearUserActionHandlers();
            _scope?.Dispose();
            base.OnDestroy();
        }

        private void GetViews(View view)
        {
            _toolbar = view.FindViewById<Toolbar>(Resource.Id.dashboard_toolbar);
            _collapsingToolbar = view.FindViewById<CollapsingToolbarLayout>(Resource.Id.dash_collapsing_toolbar);
            
            // Get Views from Toolbar
            _profileTextView = view.FindViewById<AppCompatTextView>(Resource.Id.dash_profile_text);
            _profileIcon = view.FindViewById<AppCompatImageButton>(Resource.Id.dash_profile_inner_button);
            _profileButtonContainer = view.FindViewById<View>(Resource.Id.dash_profile_button_container);

            _appBarLayout = view.FindViewById<AppBarLayout>(Resource.Id.dashboard_appbar_layout);

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.dashboard_card_list);

            _disclosuresTermsAndConditionsButton = view.FindViewById<AppCompatTextView>(Resource.Id.dashboard_disclosures_terms);
            _disclosuresPhoneNumberButton = view.FindViewById<AppCompatTextView>(Resource.Id.dashboard_disclosures_phone_number);
        }
        
        private void SetUpCardHighlighter(HighlightableLayout view)
        {
            _highlighter = new CardHighlighter(view);
            _recyclerAdapter.SetHighlighter(_highlighter);
            // The highlighter is attached to the wrapper and also stored on it; DispatchTouchEvent
            // reads that stored reference to route touches.
            _highlighter.AttachToView(view);
            view.Highlighter = _highlighter;
        }
        
        private void SubscribeToViewModel()
        {
            // Setup Observables
            
            _viewModel.ParticipantName
                .ObserveOnCurrentThread()
                .SafeSubscribe((firstName) =>
                {
                    // The accessibility text is built by inserting the first name into the view
                    // model's format string.
                    _profileTextView.Text = firstName;
                    _profileTextView.ContentDescription = string.Format(DashboardViewModel.ProfileButtonAccessibilityString, firstName);
                }).AddToCompositeDisposable(_disposable);

            // Showing the caret is the inverse of BalanceView.HideCaret, which only updates the
            // caret immediately while the header extras are visible.
            _viewModel.ShouldDisplayBalanceCaret
                .ObserveOnCurrentThread()
                .SafeSubscribe((show) => { _balanceView.HideCaret = !show; }).AddToCompositeDisposable(_disposable);
            
            _viewModel.BalanceAmount
                .ObserveOnCurrentThread()
                .SafeSubscribe((it) =>
                {
                    _collapsingToolbar.Title = it;
                }).AddToCompositeDisposable(_disposable);

            // The method group captures _balanceView at subscription time, which is why the
            // balance view must exist before SubscribeToViewModel runs.
            _viewModel.BalanceDate
                .ObserveOnCurrentThread()
                .SafeSubscribe(_balanceView.SetBalanceDateText)
                .AddToCompositeDisposable(_disposable);

            _viewModel.BalanceAccessibilityLabel
                .ObserveOnCurrentThread()
                .SafeSubscribe((label) => _collapsingToolbar.ContentDescription = label)
                .AddToCompositeDisposable(_disposable);

            // Each new card list replaces the adapter's whole list and redraws every row.
            _viewModel.CardsData
                .ObserveOnCurrentThread()
                .SafeSubscribe(_recyclerAdapter.SetItems)
                .AddToCompositeDisposable(_disposable);

            _viewModel.ShowDisclosuresSheet
                .ObserveOnCurrentThread()
                .SafeSubscribe(ShowDisclosuresBottomSheet)
                .AddToCompositeDisposable(_disposable);

            // Each emitted brand is handed to SetBranding; a value that is not a BalanceBrand
            // changes nothing.
            _viewModel.PartnerBrand
                .ObserveOnCurrentThread()
                .SafeSubscribe((brand) => { SetBranding(_toolbar, brand); })
                .AddToCompositeDisposable(_disposable);
        }

        private void SetUserActionHandlers()
        {
            // Setup User Action Handlers

            _profileButtonContainer.SetOnClickListener(new ViewClickListener(_viewModel.HandleProfileButtonPressed));

            // One listener is shared by the collapsing toolbar and the toolbar, so a tap anywhere
            // on the header reports a balance press.
            ViewClickListener showBalanceClickListener = new ViewClickListener(_viewModel.HandleBalancePressed);

            _collapsingToolbar.SetOnClickListener(showBalanceClickListener);
            _toolbar.SetOnClickListener(showBalanceClickListener);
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

        /// <summary>
        /// Clear click listeners from all views involved in user action to execute a command;
        /// called when view is destroyed
        /// </summary>
        private void ClearUserActionHandlers()
        {
            _profileButtonContainer.SetOnClickListener(null);

            _collapsingToolbar.SetOnClickListener(null);
            _toolbar.SetOnClickListener(null);
        }
        
        protected override BalanceBrand SetBranding(Toolbar toolBar, IBrand iBrand)
        {
            // Only a BalanceBrand carries the color resources needed here; any other IBrand
            // returns null before anything is recolored and before the postponed transition
            // starts.
            if (iBrand is not BalanceBrand brand)
            {
                return null;
            }

            Color color = new Color(Activity.GetColor(brand.ColorResource));
            Color darkerColor = new Color(Activity.GetColor(brand.ColorResourceDark));
            Color textColor = new Color(Activity.GetColor(brand.TextColor));

            // The status bar uses the darker variant, while the toolbars use the main color and
            // the titles, date and profile controls use the text color.
            Activity.Window?.SetStatusBarColor(darkerColor);
            
            _toolbar.SetBackgroundColor(color);
            _collapsingToolbar.SetBackgroundColor(color);
            _collapsingToolbar.SetExpandedTitleColor(textColor);
            _collapsingToolbar.SetCollapsedTitleTextColor(textColor);

            _balanceView.SetBalanceDateTextColor(textColor);
            
            // Toolbar
            _profileTextView.SetTextColor(textColor);
            _profileIcon.SetColorFilter(textColor);

            _recyclerAdapter.SetBranding(brand.ColorResource);
            // Setting the adapter again rebinds every row, so prominent cards are retinted with
            // the new brand color.
            _recyclerView.SetAdapter(_recyclerAdapter);

            StartPostponedEnterTransition();

            return brand;
        }
        
        private void ShowDisclosuresBottomSheet(string phoneNumber)
        {
            // A fresh sheet layout is inflated on every call, and the two disclosure fields are
            // repointed at this layout's buttons, replacing the ones found in GetViews.
            View disclosures = LayoutInflater.Inflate(Resource.Layout.dialog_dashboard_disclosures, null);

            if (disclosures == null)
            {
                return;
            }
            
            _disclosuresTermsAndConditionsButton = disclosures.FindViewById<AppCompatTextView>(Resource.Id.dashboard_disclosures_terms);
            _disclosuresPhoneNumberButton = disclosures.FindViewById<AppCompatTextView>(Resource.Id.dashboard_disclosures_phone_number);

            _disclosuresTermsAndConditionsButton?.Let(it =>
            {
                it.Text = DashboardViewModel.DisclosuresTermsAndConditions;
            });
            
            _disclosuresPhoneNumberButton?.Let(it =>
            {
                // FindViewById on a view returns that view itself when its own id matches, so this
                // sets the text of the phone number view.
                it.FindViewById<TextView>(Resource.Id.dashboard_disclosures_phone_number)?.Let(it =>
                {
                    it.Text = phoneNumber;
                });
            });

            _disclosuresTermsAndConditionsButton?.SetOnClickListener(new ViewClickListener(_viewModel.HandleDisclosuresTermsAndConditionsPressed));

            _disclosuresPhoneNumberButton?.SetOnClickListener(new ViewClickListener(_viewModel.HandleDisclosuresPhoneNumberPressed));

            string description = string.Format(DashboardViewModel.PhoneNumberAccessibilityString, phoneNumber);

            _disclosuresPhoneNumberButton?.Let(it =>
            {
                it.ContentDescription = description;
            });

            BottomSheetDialog dialog = new BottomSheetDialog(Context);
            // On dismiss the view model is told, and the click listeners on this sheet's buttons
            // are removed.
            dialog.SetOnDismissListener(new DialogDismissListener(_ =>
            {
                _viewModel.HandleDisclosuresDismissed();
                _disclosuresTermsAndConditionsButton.SetOnClickListener(null);
                _disclosuresPhoneNumberButton.SetOnClickListener(null);
            }));
            
            dialog.SetContentView(disclosures);
            dialog.Show();
        }
        
        /// <summary>
        /// Gives the card highlighter the first look at every touch in the fragment. When the
        /// highlighter consumes a touch, it returns true and the child views never receive it.
        /// </summary>
        private class HighlightableLayout : CoordinatorLayout
        {
            public CardHighlighter Highlighter;

            public HighlightableLayout(View view) : base(view.Context)
            {
                AddView(view);
            }

            public override bool DispatchTouchEvent(MotionEvent e)
            {
                if (Highlighter == null)
                {
                    return base.DispatchTouchEvent(e);
                }
                
                // A missing highlighter, or one that does not handle the event, falls back to
                // normal dispatch to the children.
                bool wasHandled = Highlighter.HandleTouchEvent(e);
                
                if (wasHandled)
                {
                    return true;
                }
                
                return base.DispatchTouchEvent(e);
            }
        }
        
        /// <summary>
        /// Fades the balance date and caret as the app bar collapses. It extends Java.Lang.Object
        /// so it can implement the Android offset listener interface.
        /// </summary>
        private class BalanceView : Java.Lang.Object, AppBarLayout.IOnOffsetChangedListener
        {
            /// <summary>
            /// Tracks whether the date and caret are currently shown; the fade methods flip it so
            /// each fade runs once per threshold crossing rather than on every offset change.
            /// </summary>
            private bool _balanceExtrasAreVisible = true;
            private bool _hideCaret;
            private readonly TextView _balanceDateTextView;
            private readonly ImageView _caretImageView;

            internal bool HideCaret
            {
                private get => _hideCaret;
                set
                {
                    _hideCaret = value;
                    // While the extras are faded out, the caret is left alone; the next fade-in
                    // reads HideCaret to decide whether to show it.
                    if (_balanceExtrasAreVisible && _caretImageView != null)
                    {
                        _caretImageView.Visibility = value ? ViewStates.Invisible : ViewStates.Visible;
                    }
                }
            }
      
            public BalanceView(View view)
            {
                _balanceDateTextView = view.FindViewById<TextView>(Resource.Id.dash_collapsing_balance_sub);
                _caretImageView = view.FindViewById<ImageView>(Resource.Id.dash_balance_carrot);
                // The caret starts invisible and only appears once ShouldDisplayBalanceCaret emits
                // true.
                _caretImageView?.Let(it => it.Visibility = ViewStates.Invisible);
                // The caret and its descendants are hidden from accessibility services.
                _caretImageView.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
            }

            public void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset)
            {
                int totalScrollRange = appBarLayout.TotalScrollRange;
                // The fraction is how far the bar has collapsed. For example, a range of 400 and
                // an offset of -40 gives 0.1 and hides the extras, while -39 gives 0.0975 and
                // shows them. With a zero range and zero offset, the float division gives NaN, the
                // comparison is false, and the extras show.
                float alpha = (float) Math.Abs(verticalOffset) / totalScrollRange;
                HandleAlphaOnBalanceExtras(alpha);
            }

            internal void SetBalanceDateTextColor(Color color)
            {
                _balanceDateTextView.SetTextColor(color);
            }

            internal void SetBalanceDateText(string text)
            {
                _balanceDateTextView.Text = text;
            }

            private void HandleAlphaOnBalanceExtras(float percentage)
            {
                if (percentage >= PercentageToHideBalanceDetails)
                {
                    if (!_balanceExtrasAreVisible)
                    {
                        return;
                    }
                    
                    // The flag is updated before the fades, and the date always fades while the
                    // caret follows only when it is not hidden.
                    _balanceExtrasAreVisible = false;
                    _balanceDateTextView.FadeViewOut(200);
                    if (HideCaret)
                    {
                        return;
                    }
                    
                    _caretImageView.FadeViewOut(200);
                }
                else
                {
                    if (_balanceExtrasAreVisible)
                    {
                        return;
                    }
                    
                    // The caret is faded back in only when HideCaret is false, matching the
                    // fade-out path.
                    _balanceExtrasAreVisible = true;
                    _balanceDateTextView.FadeViewIn(200);
                    if (HideCaret)
                    {
                        return;
                    }
                    
                    _caretImageView.FadeViewIn(200);
                }
            }
        }
    }
}
