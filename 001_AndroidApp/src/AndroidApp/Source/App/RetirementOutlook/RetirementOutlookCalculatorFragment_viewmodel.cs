/*
 * Wires the retirement calculator fragment in both directions. SubscribeToViewModel pushes every
 * view-model output into the views and adds each subscription to _disposable. Those outputs are
 * texts, colors, slider position, fade-outs, the bottom sheet, the spinner and errors.
 * SetUserActionHandlers routes taps, keyboard actions, focus changes and slider moves back to the
 * view model. It uses SetFieldHandlers for the three plain input fields, so salary, retirement age
 * and outside assets behave alike.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.RetirementOutlook
{
    public partial class RetirementOutlookCalculatorFragment
    {
        private void SubscribeToViewModel()
        {
            _viewModel.PartnerBrand.ObserveOnCurrentThread().SafeSubscribe(brand => SetBranding(_toolbar, brand)).AddToCompositeDisposable(_disposable);
            _viewModel.PerMonthValue.ObserveOnCurrentThread().SafeSubscribe(text => _perMonthValue.Text = text).AddToCompositeDisposable(_disposable);
            _viewModel.PerMonthFadeOut.ObserveOnCurrentThread().SafeSubscribe(FadeOutPerMonthValue).AddToCompositeDisposable(_disposable);
            // Wrapped fields (rate, salary, retirement age, outside assets) are set through the
            // wrapper's SetText, while plain labels get Text assigned directly.
            _viewModel.RateValue.ObserveOnCurrentThread().SafeSubscribe(_rateValue.SetText).AddToCompositeDisposable(_disposable);
            _viewModel.RateSliderPosition.ObserveOnCurrentThread().SafeSubscribe(SetRateSliderPosition).AddToCompositeDisposable(_disposable);
            _viewModel.RateValueColor.ObserveOnCurrentThread().SafeSubscribe(SetRateTextColor).AddToCompositeDisposable(_disposable);
            _viewModel.RateSliderColor.ObserveOnCurrentThread().SafeSubscribe(SetSliderColor).AddToCompositeDisposable(_disposable);
            _viewModel.RateBorderColor.ObserveOnCurrentThread().SafeSubscribe(SetRateOutlineColor).AddToCompositeDisposable(_disposable);
            _viewModel.Salary.ObserveOnCurrentThread().SafeSubscribe(_salary.SetText).AddToCompositeDisposable(_disposable);
            _viewModel.RetirementAge.ObserveOnCurrentThread().SafeSubscribe(_retirementAge.SetText).AddToCompositeDisposable(_disposable);
            _viewModel.OutsideAssets.ObserveOnCurrentThread().SafeSubscribe(_outsideAssets.SetText).AddToCompositeDisposable(_disposable);
            _viewModel.ProjectedBalanceValue.ObserveOnCurrentThread().SafeSubscribe(text => _balanceValue.Text = text).AddToCompositeDisposable(_disposable);
            _viewModel.ProjectedBalanceFadeOut.ObserveOnCurrentThread().SafeSubscribe(FadeOutBalanceValue).AddToCompositeDisposable(_disposable);
            _viewModel.RateWhileSavingValue.ObserveOnCurrentThread().SafeSubscribe(text => _rateWhileSaving.Text = text).AddToCompositeDisposable(_disposable);
            _viewModel.RateWhileRetiredValue.ObserveOnCurrentThread().SafeSubscribe(text => _rateWhileRetired.Text = text).AddToCompositeDisposable(_disposable);
            _viewModel.InflationValue.ObserveOnCurrentThread().SafeSubscribe(text => _inflation.Text = text).AddToCompositeDisposable(_disposable);
            _viewModel.LifeExpectancyValue.ObserveOnCurrentThread().SafeSubscribe(text => _lifeExpectancy.Text = text).AddToCompositeDisposable(_disposable);
            _viewModel.IncludeSocSecValue.ObserveOnCurrentThread().SafeSubscribe(text => _socSec.Text = text).AddToCompositeDisposable(_disposable);
            _viewModel.MaritalStatusValue.ObserveOnCurrentThread().SafeSubscribe(text => _married.Text = text).AddToCompositeDisposable(_disposable);
            _viewModel.ShowBottomSheet.ObserveOnCurrentThread().SafeSubscribe(_bottomSheet.ShowBottomBar).AddToCompositeDisposable(_disposable);
            _viewModel.ShowLoadingIndicatorEvent.ObserveOnCurrentThread().SafeSubscribe(ShowLoadingSpinner).AddToCompositeDisposable(_disposable);
            // The method group binds to the Activity present when this line runs, not to the one
            // present when an error arrives.
            _viewModel.Error.ObserveOnCurrentThread().SafeSubscribe(Activity.PresentAlertDialog).AddToCompositeDisposable(_disposable);
        }

        private void SetUserActionHandlers()
        {
            // The border is the tap target: tapping it focuses the rate field and opens the
            // keyboard.
            _rateBorder.SetOnClickListener(new ViewClickListener(_rateValue.TextView.FocusAndShowKeyboard));
            _rateValue.TextView.SetOnEditorActionListener(new EditTextActionListener(() =>
            {
                // The typed text reaches the view model before FinishEditing runs.
                _viewModel.OnRateEntered(_rateValue.TextView.Text);
                FinishEditing(_rateValue.TextView);
            }));
            _rateValue.TextView.OnFocusChangeListener = new FocusChangedListener(_viewModel.OnRateValueFocusChanged);
            _rateSlider.SetOnTouchListener(new ViewTouchListener((view, motionEvent) =>
            {
                HandleSliderTouch(motionEvent);
                // Returning false leaves the touch unconsumed, so the SeekBar still drags;
                // HandleSliderTouch only sees each event first.
                return false;
            }));
            _rateSlider.SetOnSeekBarChangeListener(new SliderListener(_viewModel.OnSliderChanging,
                onTouchUp: () => _viewModel.OnSliderDoneChanging(_rateSlider.Progress)));

            SetFieldHandlers(_salary, _salaryTouch, _viewModel.OnSalaryEntered, _viewModel.OnSalaryValueFocusChanged);
            SetFieldHandlers(_retirementAge, _retirementAgeTouch, _viewModel.OnRetirementAgeEntered, _viewModel.OnRetirementAgeValueFocusChanged);
            SetFieldHandlers(_outsideAssets, _outsideAssetsTouch, _viewModel.OnOutsideAssetsEntered, _viewModel.OnOutsideAssetsValueFocusChanged);

            _seeHowLink.SetOnClickListener(new ViewClickListener(_viewModel.OnSeeHowWeCalculatePressed));
            // Save goes through the fragment's own HandleSavePressed, while Cancel goes straight
            // to the view model.
            _bottomSheet.SetButtonHandlers(HandleSavePressed, _viewModel.OnCancelPressed);
        }

        /// <summary>
        /// Gives one input field the rate field's behaviour, minus the slider. The separate touch
        /// view focuses the field, and focus changes go to onFocusChanged. The editor action sends
        /// the current text to onEntered before FinishEditing.
        /// </summary>
        private void SetFieldHandlers(TextFormatWrapper<AppCompatEditText> field, View touch,
            Action<string> onEntered, Action<bool> onFocusChanged)
        {
            touch.SetOnClickListener(new ViewClickListener(field.TextView.FocusAndShowKeyboard));
            field.TextView.OnFocusChangeListener = new FocusChangedListener(onFocusChanged);
            field.TextView.SetOnEditorActionListener(new EditTextActionListener(() =>
            {
                onEntered(field.TextView.Text);
                FinishEditing(field.TextView);
            }));
        }
    }
}
