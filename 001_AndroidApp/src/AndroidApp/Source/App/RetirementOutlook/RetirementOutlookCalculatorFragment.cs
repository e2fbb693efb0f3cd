using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.App.SavingsRate;
using AndroidApp.Source.CustomViews;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Autofac;
using Shared.Source.App.Base;
using Shared.Source.App.RetirementOutlook;
using Shared.Source.Util.Extensions;
using Shared.Source.Util;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AndroidApp.Source.App.RetirementOutlook
{
    [Activity(Theme = "@style/RetirementOutlookTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class RetirementOutlookCalculatorFragment : BaseNavBarFragment
    {
        /// <summary>
        /// Resolved in the constructor from the fragment's own lifetime scope, so it exists before
        /// any view is created; every user action and navigation button in this class is delegated
        /// to it.
        /// </summary>
        private RetirementOutlookCalculatorViewModel _viewModel;
        /// <summary>
        /// Opened from the app container in the constructor and disposed in OnDestroy, so
        /// everything resolved through it lives exactly as long as this fragment.
        /// </summary>
        private readonly ILifetimeScope _scope;
        
        private Toolbar _toolbar;
        private AppCompatTextView _toolbarTitle;
        
        /// <summary>
        /// Holds subscriptions owned by this fragment; cleared in OnDestroy before the scope is
        /// disposed.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        
        // Dynamic Views
        private AppCompatTextView _perMonthValue;
        private AppCompatTextView _perMonthSubtitle;

        /// <summary>
        /// Bordered box around the rate entry; its background is swapped by SetRateOutlineColor and
        /// its click listener is removed in ClearUserActionHandlers.
        /// </summary>
        private View _rateBorder;
        /// <summary>
        /// Rate entry field wrapped for formatting; RateFormatter is attached at the end of
        /// GetDynamicViews.
        /// </summary>
        private TextFormatWrapper<AppCompatEditText> _rateValue;
        /// <summary>
        /// Range is set in SetStaticValues from SliderMin and SliderMax; its position and drawables
        /// are set by SetRateSliderPosition and SetSliderColor.
        /// </summary>
        private AppCompatSeekBar _rateSlider;

        private TextFormatWrapper<AppCompatEditText> _salary;
        /// <summary>
        /// Separate touch target for the salary row; like the other touch views, its click listener
        /// is removed alongside the field's editor-action listener.
        /// </summary>
        private View _salaryTouch;
        
        private TextFormatWrapper<AppCompatEditText> _retirementAge;
        private View _retirementAgeTouch;

        private TextFormatWrapper<AppCompatEditText> _outsideAssets;
        private View _outsideAssetsTouch;
        
        private AppCompatTextView _balanceValue;

        private AppCompatTextView _seeHowLink;
        
        private AppCompatTextView _rateWhileSaving;
        private AppCompatTextView _rateWhileRetired;
        private AppCompatTextView _inflation;
        private AppCompatTextView _lifeExpectancy;
        private AppCompatTextView _socSec;
        private AppCompatTextView _married;

        private BottomSheetView _bottomSheet;

        private ProgressBar _loadingSpinner;
        private View _loadingBackground;
        private AppCompatTextView _percentSign;

        /// <summary>
        /// Passed to the view model through SetupData in OnViewCreated.
        /// </summary>
        readonly RetirementOutlookCalculatorViewModel.NavigationSource _navSource;

        public RetirementOutlookCalculatorFragment(
            RetirementOutlookCalculatorViewModel.NavigationSource navSource)
        {
            _navSource = navSource;
            // A new child scope per fragment instance keeps the resolved view model separate from
            // other instances of this screen.
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
            _viewModel = _scope.Resolve<RetirementOutlookCalculatorViewModel>();
        }

        public override View OnCreateView(
            LayoutInflater inflater, ViewGroup container, 
            Bundle savedInstanceState
        ) {
            // attachToRoot is false because the fragment manager adds the returned view itself;
            // passing container still supplies layout parameters.
            return inflater.Inflate(
                Resource.Layout.RetirementOutlookCalculatorLayout,
                container,
                false
            );
        }
        
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Postpones the enter transition until SetBranding calls
            // StartPostponedEnterTransition, which only happens when base.SetBranding returns a
            // non-null result; otherwise the transition stays postponed.
            PostponeEnterTransition();
            base.OnViewCreated(view, savedInstanceState);
           
            // SetUp runs before views are bound and subscriptions made, so the view model already
            // knows its navigation source when ViewDidShow is called.
            _viewModel.SetUp(new RetirementOutlookCalculatorViewModel.SetupData() 
            {
                Source = _navSource
            });
            SetUpToolBar(view);
            // GetDynamicViews must run before SetStaticValues and the handler setup, since both
            // dereference the fields it fills.
            GetDynamicViews(view);
            SetStaticValues(view);
            // The bottom sheet is created here, after the view lookups and before handlers are
            // set.
            SetUpBottomSheet();

            // Dismissal of this screen is routed to the view model instead of being handled by the
            // fragment.
            DismissAction = _viewModel.HandleDismissAction;
            
            // Subscriptions are made before ViewDidShow so that values the view model emits on
            // showing reach the bound views.
            SubscribeToViewModel();
            SetUserActionHandlers();

            _viewModel.ViewDidShow();
        }
        
        public override void SubscribeToNavEvent(
            CompositeDisposable disposable, 
            Action<NavigationViewModel.NavigationEventData> nav
        ){
            // The subscription goes into the caller's disposable rather than _disposable, so the
            // caller controls its lifetime; if _viewModel is null nothing is subscribed.
            _viewModel?.NavEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(nav)
                .AddToCompositeDisposable(disposable);
        }
        
        public override void OnDestroy()
        {
            // Subscriptions are dropped first so view model updates stop reaching the views, then
            // listeners are removed, and the scope that owns the view model is disposed last
            // before the base call.
            _disposable.Clear();
            ClearUserActionHandlers();
            _scope.Dispose();
            base.OnDestroy();
        }
        
        /// <summary>
        /// Each nav button press is forwarded unchanged to the matching view model handler.
        /// </summary>
        public override void OnDashboardNavButtonPressed() {
            _viewModel.HandleDashboardButtonPressed();
        }

        public override void OnInvestmentsNavButtonPressed() {
            _viewModel.HandleInvestmentsButtonPressed();
        }

        public override void OnPlanningNavButtonPressed() {
            _viewModel.HandlePlanningButtonPressed();
        }
        
        private void SetUpToolBar(View view) {
            _toolbar = view.FindViewById<Toolbar>(Resource.Id.toolBar);
            _toolbarTitle = _toolbar.FindViewById<AppCompatTextView>(Resource.Id.toolBarTitle);
            
            // Title text and the close icon's accessibility description both come from static view
            // model members.
            _toolbarTitle.Text = RetirementOutlookCalculatorViewModel.PageTitle;
            
            _toolbar.SetNavigationIcon(Resource.Drawable.ic_close_18dp);
            _toolbar.NavigationContentDescription = 
                RetirementOutlookCalculatorViewModel.CloseButtonAccessibilityString;
            
            (Activity as AppCompatActivity)?.SetSupportActionBar(_toolbar);
        }
        
        private void GetDynamicViews(View view)
        {
            _perMonthValue = view.FindViewById<AppCompatTextView>(Resource.Id.perMonthValue);
            _perMonthSubtitle = view.FindViewById<AppCompatTextView>(Resource.Id.perMonthSubtitle);
            
            _rateBorder = view.FindViewById<View>(Resource.Id.retirementOutlookCalculatorRateBorder);
            // Each edit text is wrapped by CreateTextFormatWrapper, and its formatter is attached
            // below once all wrappers exist.
            _rateValue = view.FindViewById<AppCompatEditText>(Resource.Id.rateValue).CreateTextFormatWrapper();
            _rateSlider = view.FindViewById<AppCompatSeekBar>(Resource.Id.retirementOutlookCalculatorRateSlider);

            _salary = view.FindViewById<AppCompatEditText>(Resource.Id.retirementOutlookCalculatorSalaryValue).CreateTextFormatWrapper();
            _salaryTouch = view.FindViewById(Resource.Id.retirementOutlookCalculatorSalaryTouch);

            _retirementAge = view.FindViewById<AppCompatEditText>(Resource.Id.retirementOutlookCalculatorRetirementAgeValue).CreateTextFormatWrapper();
            _retirementAgeTouch = view.FindViewById(Resource.Id.retirementOutlookCalculatorRetirementAgeTouch);

            _outsideAssets = view.FindViewById<AppCompatEditText>(Resource.Id.retirementOutlookCalculatorOutsideAssetsValue).CreateTextFormatWrapper();
            _outsideAssetsTouch = view.FindViewById(Resource.Id.retirementOutlookCalculatorOutsideAssetsTouch);
            
            _balanceValue = view.FindViewById<AppCompatTextView>(Resource.Id.retirementOutlookCalculatorBalanceValue);
            
            _seeHowLink = view.FindViewById<AppCompatTextView>(Resource.Id.retirementOutlookCalculatorSeeHow);
            
            _rateWhileSaving = view.FindViewById<AppCompatTextView>(Resource.Id.retirementOutlookCalculatorRateWhileSavingValue);
            _rateWhileRetired = view.FindViewById<AppCompatTextView>(Resource.Id.retirementOutlookCalculatorRateWhileRetiredValue);
            _inflation = view.FindViewById<AppCompatTextView>(Resource.Id.retirementOutlookCalculatorInflationValue);
            _lifeExpectancy = view.FindViewById<AppCompatTextView>(Resource.Id.retirementOutlookCalculatorLifeExpectancyValue);
            _socSec = view.FindViewById<AppCompatTextView>(Resource.Id.retirementOutlookCalculatorSocSecValue);
            _married = view.FindViewById<AppCompatTextView>(Resource.Id.retirementOutlookCalculatorMaritalStatusValue);

            _loadingSpinner = view.FindViewById<ProgressBar>(Resource.Id.retirementOutlookLoadingSpinner);
            _loadingBackground = view.FindViewById(Resource.Id.retirementOutlookLoadingBackground);

            _percentSign = view.FindViewById<AppCompatTextView>(Resource.Id.retirementOutlookCalculatorRateDescriptor);
            
            // Salary, assets and rate formatters are static members of the view model, while the
            // age formatter is an instance member and so depends on _viewModel already being
            // resolved.
            _salary.AddListener(RetirementOutlookCalculatorViewModel.SalaryFormatter);
            _retirementAge.AddListener(_viewModel.AgeFormatter);
            _outsideAssets.AddListener(RetirementOutlookCalculatorViewModel.AssetsFormatter);
            _rateValue.AddListener(RetirementOutlookCalculatorViewModel.RateFormatter);
        }
        
        private void SetStaticValues(View view) 
        {
            _perMonthSubtitle.Text = RetirementOutlookCalculatorViewModel.PerMonthText;
            _seeHowLink.Text = RetirementOutlookCalculatorViewModel.SeeHowLink;

            // SeekBar.Min exists only from API 26 (O); on older devices the minimum stays 0 while
            // Max is still set below.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O) 
            {
                _rateSlider.Min = RetirementOutlookCalculatorViewModel.SliderMin;
            }
            
            _rateSlider.Max = RetirementOutlookCalculatorViewModel.SliderMax;

            SetTextViewText(Resource.Id.retirementOutlookCalculatorRateTitle, RetirementOutlookCalculatorViewModel.PreTaxSavingsRate);

            // Labels for the two ends of the slider, both taken from the view model.
            SetTextViewText(Resource.Id.retirementOutlookCalculatorTwentyFive, RetirementOutlookCalculatorViewModel.SliderMinLabel);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorSixty, RetirementOutlookCalculatorViewModel.SliderMaxLabel);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorSalaryTitle, RetirementOutlookCalculatorViewModel.CurrentSalary);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorRetirementAgeTitle, RetirementOutlookCalculatorViewModel.RetirementAgeTitle);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorBalanceTitle, RetirementOutlookCalculatorViewModel.ProjectedBalanceAtString);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorOutsideAssetsTitle, RetirementOutlookCalculatorViewModel.OutsideAssetsTitle);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorWereAssuming, RetirementOutlookCalculatorViewModel.WereAssuming);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorRateWhileSavingTitle, RetirementOutlookCalculatorViewModel.RateWhileSavingTitle);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorRateWhileRetiredTitle, RetirementOutlookCalculatorViewModel.RateWhileRetiredTitle);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorInflationTitle, RetirementOutlookCalculatorViewModel.InflationTitle);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorLifeExpectancyTitle, RetirementOutlookCalculatorViewModel.LifeExpectancyTitle);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorSocSecTitle, RetirementOutlookCalculatorViewModel.IncludeSocSecTitle);
            SetTextViewText(Resource.Id.retirementOutlookCalculatorMaritalStatusTitle, RetirementOutlookCalculatorViewModel.MaritalStatusTitle);
        }
        
        private void SetUpBottomSheet() {
            // Looked up on the host activity rather than on the fragment's view, so the bottom
            // sheet must be part of the activity's layout.
            var bottomSheet =  Activity.FindViewById(Resource.Id.retirementOutlookCalculatorBottomSheet);
            _bottomSheet = new BottomSheetView(bottomSheet);
            
            _bottomSheet.SetPositiveButtonText(RetirementOutlookCalculatorViewModel.SaveButtonText);
            _bottomSheet.SetNegativeButtonText(RetirementOutlookCalculatorViewModel.CancelButtonText);
        }

        private void SetBranding(Toolbar toolBar, IBrand iBrand) {
           // A null result from the base branding call returns early and leaves the enter
           // transition postponed.
           if(base.SetBranding(toolBar, iBrand) == null)
               return;

           StartPostponedEnterTransition();
        }

        private void ClearUserActionHandlers() {
            // Each listener set in SetUserActionHandlers is set to null here, so the views stop
            // calling into this fragment after it is destroyed.
            _rateBorder.SetOnClickListener(null);
            _rateValue.TextView.SetOnEditorActionListener(null);
            _rateValue.TextView.OnFocusChangeListener = null;
            _rateSlider.SetOnTouchListener(null);
            _rateSlider.SetOnSeekBarChangeListener(null);
            _salary.TextView.SetOnEditorActionListener(null);
            _salaryTouch.SetOnClickListener(null);
            _retirementAge.TextView.SetOnEditorActionListener(null);
            _retirementAgeTouch.SetOnClickListener(null);
            _outsideAssets.TextView.SetOnEditorActionListener(null);
            _outsideAssetsTouch.SetOnClickListener(null);
            _seeHowLink.SetOnClickListener(null);

            _bottomSheet.ClearButtonHandlers();
        }
        
        /// <summary>
        /// Touching the slider clears focus from it and hides the keyboard, ending any typing in a
        /// text field.
        /// </summary>
        private void HandleSliderTouch(MotionEvent e) {
            FinishEditing(_rateSlider);
        }
        
        private void HandleSavePressed() {
            // Clears focus from the rate field before saving, so any focus-loss handling on that
            // field runs before OnSavePressed.
            FinishEditing(_rateValue.TextView);
            _viewModel.OnSavePressed();
        }
        
        private void ShowLoadingSpinner(bool show)
        {
            // Invisible rather than Gone, so the spinner and its background keep their layout
            // space when hidden.
            var viewState = show ? ViewStates.Visible : ViewStates.Invisible;
            _loadingSpinner.Visibility = viewState;
            _loadingBackground.Visibility = viewState;
        }

        private void FadeOutPerMonthValue(bool fade)
        {
            // Fading sets 0.24 alpha and 0.9 scale on both value and subtitle; passing false
            // restores both to 1.
            float alpha = fade ? 0.24f : 1;
            _perMonthValue.Alpha = alpha;
            _perMonthSubtitle.Alpha = alpha;
            
            float perMonthScale = fade ? .9f : 1;
            _perMonthValue.ScaleX = perMonthScale;
            _perMonthValue.ScaleY = perMonthScale;
            _perMonthSubtitle.ScaleX = perMonthScale;
            _perMonthSubtitle.ScaleY = perMonthScale;
        }
        
        private void FadeOutBalanceValue(bool fade)
        {
            // Same 0.24 alpha and 0.9 scale as FadeOutPerMonthValue, applied only to the balance
            // value.
            float alpha = fade ? 0.24f : 1;
            _balanceValue.Alpha = alpha;
            
            float balanceScale = fade ? .9f : 1;
            _balanceValue.ScaleX = balanceScale;
            _balanceValue.ScaleY = balanceScale;
        }

        private void SetRateTextColor(global::Shared.Source.App.SavingsRate.SavingsRateUtil.RateColorValues color)
        {
            // The color enum is mapped to a color resource id, resolved through the activity, and
            // the same color is applied to both the rate text and the percent sign.
            var textColorId = SavingsRateUtil.MapEnumValueToColorId(color);
            var textColor =
                new Android.Graphics.Color(Activity.GetColor(textColorId));

            _rateValue.TextView.SetTextColor(textColor);
            _percentSign.SetTextColor(textColor);
        }
        
        private void SetRateSliderPosition(int pos)
        {
            // SetProgress(int, bool) exists only from API 24 (N); false sets the position without
            // animating, while older devices assign Progress directly.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                _rateSlider.SetProgress(pos, false);
            }
            else
            {
                _rateSlider.Progress = pos;
            }

            // Removing the thumb tint lets the thumb drawable chosen in SetSliderColor show its
            // own colors.
            _rateSlider.Thumb.SetTintList(null);
            
            Android.Util.Log.Debug(Tag, $"SetRateSliderPosition: {pos}");
        }
        
        private void SetSliderColor(global::Shared.Source.App.SavingsRate.SavingsRateUtil.RateColorValues color)
        {
            // Both the progress bar and thumb drawables are replaced for the given color, each
            // mapped through its own SavingsRateUtil function.
            _rateSlider.ProgressDrawable = 
                ContextCompat.GetDrawable(
                    _rateSlider.Context, 
                    SavingsRateUtil.MapEnumValueToSliderBarDrawableId(color)
                );
            _rateSlider.SetThumb(
                ContextCompat.GetDrawable(
                    _rateSlider.Context, 
                    SavingsRateUtil.MapEnumValueToSliderThumbDrawableId(color)
                )
            );
        }

        private void SetRateOutlineColor(global::Shared.Source.App.SavingsRate.SavingsRateUtil.RateColorValues color)
        { 
            var drawableId = SavingsRateUtil.MapEnumValueToOutlineDrawableId(color);
            // The border's background drawable is chosen by color, so the outline follows the same
            // enum as the rate text and slider.
            _rateBorder.Background = Activity.GetDrawable(drawableId);
        }
        
        private void FinishEditing(View view) {
            // Clearing focus first ends editing on the view; the keyboard is then hidden for that
            // same view.
            view.ClearFocus();
            HideKeyboard(view);
        }
        
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Calls ViewDidShow again when another activity returns a result, so the view model
            // runs its on-show logic once more.
            _viewModel.ViewDidShow();
        }
    }
}
