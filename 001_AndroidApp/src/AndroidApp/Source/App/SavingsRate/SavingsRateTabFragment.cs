/*
 * Shows a savings rate as an editable text field and a seek bar, both driven by a
 * SavingsRatePageViewModel passed to the constructor. OnViewCreated finds the views, sets values
 * that never change, attaches the input handlers and then subscribes to the view model's color,
 * text and slider-position streams. Each stream feeds one setter, and each color enum is turned
 * into Android resources through SavingsRateUtil. OnDestroy clears the subscriptions and sets the
 * listeners back to null. Touching the slider ends any text editing by clearing focus and hiding
 * the keyboard.
 */
using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using AndroidApp.Source.CustomViews;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Shared.Source.App.SavingsRate;
using Shared.Source.Util.Extensions;
using RateColorValues = Shared.Source.App.SavingsRate.SavingsRateUtil.RateColorValues;

namespace AndroidApp.Source.App.SavingsRate
{
    public sealed partial class SavingsRateTabFragment : Fragment
    {
        /// <summary>
        /// Holds the view model subscriptions made in SubscribeToViewModel; it is cleared in
        /// OnDestroy.
        /// </summary>
        private readonly CompositeDisposable _disposable;
        private readonly SavingsRatePageViewModel _viewModel;

        /// <summary>
        /// Wraps the rate edit text: view model rate values arrive through SetText, and
        /// RemoveListener detaches its text-change listener.
        /// </summary>
        private TextChangedWrapper<AppCompatEditText> _rateValue;
        private AppCompatSeekBar _rateSlider;
        private View _rateBorder;
        private AppCompatTextView _dollarText;
        private AppCompatTextView _percentText;
        private AppCompatTextView _sliderMinLabel;
        private AppCompatTextView _sliderMaxLabel;
        private AppCompatTextView _savingsRateInfoTitle;
        private AppCompatTextView _savingsRateInfoDescription;

        /// <summary>
        /// Android re-creates fragments through a public no-argument constructor; an instance built
        /// here has no view model and no disposable.
        /// </summary>
        public SavingsRateTabFragment()
        {
        }

        public SavingsRateTabFragment(SavingsRatePageViewModel viewModel)
        {
            _disposable = new CompositeDisposable();
            _viewModel = viewModel;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_savings_rate_tab, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Views are found first because every later step uses them; subscribing comes last, so
            // values that arrive find the views ready and the slider's range already set.
            GetDynamicViews(view);
            SetStaticValues();
            SetUserActionHandlers();
            SubscribeToViewModel();
        }

        public override void OnDestroy()
        {
            // After the subscriptions are cleared, the listeners are set to null so the views no
            // longer call back into this fragment.
            base.OnDestroy();

            _disposable.Clear();
            ClearUserActionHandlers();
        }

        private void GetDynamicViews(View view)
        {
            _rateValue = view.FindViewById<AppCompatEditText>(Resource.Id.savings_rate_edit_text).CreateTextChangedWrapper();
            _rateSlider = view.FindViewById<AppCompatSeekBar>(Resource.Id.savings_rate_seek_bar);
            _rateBorder = view.FindViewById<View>(Resource.Id.savings_rate_border);
            _dollarText = view.FindViewById<AppCompatTextView>(Resource.Id.savings_rate_dollar_sign);
            _percentText = view.FindViewById<AppCompatTextView>(Resource.Id.savings_rate_percent);
            _sliderMinLabel = view.FindViewById<AppCompatTextView>(Resource.Id.savings_rate_slider_min_amount);
            _sliderMaxLabel = view.FindViewById<AppCompatTextView>(Resource.Id.savings_rate_slider_max_amount);
            _savingsRateInfoTitle = view.FindViewById<AppCompatTextView>(Resource.Id.savings_rate_info_title);
            _savingsRateInfoDescription = view.FindViewById<AppCompatTextView>(Resource.Id.savings_rate_info_description);
        }

        private void SetStaticValues()
        {
            // The currency symbol and percent sign are shown or hidden once here and are not
            // updated later.
            _dollarText.Visibility = _viewModel.ShowDollarSign ? ViewStates.Visible : ViewStates.Gone;
            _percentText.Visibility = _viewModel.ShowPercentSign ? ViewStates.Visible : ViewStates.Gone;
            SetupSlider();
            _savingsRateInfoTitle.Text = _viewModel.DescriptionTitle;
            _savingsRateInfoDescription.Text = _viewModel.DescriptionCopy;
        }

        private void ClearUserActionHandlers()
        {
            // Each listener type is reset to null, and the edit text's focus listener is removed
            // along with its editor and text-change listeners.
            _rateBorder.SetOnClickListener(null);
            _rateValue.TextView.SetOnEditorActionListener(null);
            _rateValue.RemoveListener();
            _rateValue.TextView.OnFocusChangeListener = null;
            _rateSlider.SetOnTouchListener(null);
            _rateSlider.SetOnSeekBarChangeListener(null);
        }

        /// <summary>
        /// Touching the slider ends text editing, and the slider's window token is used to hide the
        /// keyboard.
        /// </summary>
        private void HandleSliderTouch()
        {
            FinishEditing(_rateSlider);
        }

        private void SubscribeToViewModel()
        {
            // The border, slider and text colors each come from their own stream, so each can
            // change without the others.
            _viewModel.RateBorderColor.ObserveOnCurrentThread().SafeSubscribe(SetRateOutlineColor).AddToCompositeDisposable(_disposable);
            _viewModel.RateSliderColor.ObserveOnCurrentThread().SafeSubscribe(SetSliderColor).AddToCompositeDisposable(_disposable);
            _viewModel.RateValueColor.ObserveOnCurrentThread().SafeSubscribe(SetRateTextColor).AddToCompositeDisposable(_disposable);
            // The rate text and the slider position come from separate streams, and each one
            // updates its own view.
            _viewModel.RateValue.ObserveOnCurrentThread().SafeSubscribe(_rateValue.SetText).AddToCompositeDisposable(_disposable);
            _viewModel.RateSliderPosition.ObserveOnCurrentThread().SafeSubscribe(SetSliderPosition).AddToCompositeDisposable(_disposable);
        }

        private void SetupSlider()
        {
            _sliderMinLabel.Text = _viewModel.SliderMinLabel;
            _sliderMaxLabel.Text = _viewModel.SliderMaxLabel;
            // SeekBar.Min exists only from Android O (API 26); on older versions only Max is set
            // and the minimum stays at the bar's default.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) _rateSlider.Min = _viewModel.SliderMin;
            _rateSlider.Max = _viewModel.SliderMax;
        }

        private void SetSliderPosition(int pos)
        {
            _rateSlider.Progress = pos;
            // Removes any tint from the thumb, so the thumb drawable shows its own colors.
            _rateSlider.Thumb.SetTintList(null);
        }

        private void SetRateTextColor(RateColorValues color)
        {
            // Enum to color resource id, then to a resolved color int; the same color goes to the
            // value and both symbols so they match.
            var colorId = SavingsRateUtil.MapEnumValueToColorId(color);
            var textColor = new Android.Graphics.Color(ContextCompat.GetColor(Context, colorId));

            _rateValue.TextView.SetTextColor(textColor);
            _percentText.SetTextColor(textColor);
            _dollarText.SetTextColor(textColor);
        }

        private void SetSliderColor(RateColorValues color)
        {
            // The progress and thumb drawables are replaced together, so the bar and thumb always
            // show the same color state.
            _rateSlider.ProgressDrawable = ContextCompat.GetDrawable(_rateSlider.Context, SavingsRateUtil.MapEnumValueToSliderBarDrawableId(color));
            _rateSlider.SetThumb(ContextCompat.GetDrawable(Context, SavingsRateUtil.MapEnumValueToSliderThumbDrawableId(color)));
        }

        private void SetRateOutlineColor(RateColorValues color)
        {
            var drawableId = SavingsRateUtil.MapEnumValueToOutlineDrawableId(color);
            // The outline color is changed by replacing the border view's whole background
            // drawable.
            _rateBorder.Background = ContextCompat.GetDrawable(Context, drawableId);
        }

        private void FinishEditing(View view)
        {
            // CurrentFocus may be null, so nothing is cleared then; otherwise whichever view has
            // focus loses it, not only the rate field.
            Activity.CurrentFocus?.ClearFocus();
            var imm = (Android.Views.InputMethods.InputMethodManager)view.Context.GetSystemService(global::Android.Content.Context.InputMethodService);
            imm.HideSoftInputFromWindow(view.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }
    }
}
