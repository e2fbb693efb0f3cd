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
            Bind(_viewModel.PartnerBrand, brand => SetBranding(_toolbar, brand));
            Bind(_viewModel.PerMonthValue, text => _perMonthValue.Text = text);
            Bind(_viewModel.PerMonthFadeOut, FadeOutPerMonthValue);
            Bind(_viewModel.RateValue, _rateValue.SetText);
            Bind(_viewModel.RateSliderPosition, SetRateSliderPosition);
            Bind(_viewModel.RateValueColor, SetRateTextColor);
            Bind(_viewModel.RateSliderColor, SetSliderColor);
            Bind(_viewModel.RateBorderColor, SetRateOutlineColor);
            Bind(_viewModel.Salary, _salary.SetText);
            Bind(_viewModel.RetirementAge, _retirementAge.SetText);
            Bind(_viewModel.OutsideAssets, _outsideAssets.SetText);
            Bind(_viewModel.ProjectedBalanceValue, text => _balanceValue.Text = text);
            Bind(_viewModel.ProjectedBalanceFadeOut, FadeOutBalanceValue);
            Bind(_viewModel.RateWhileSavingValue, text => _rateWhileSaving.Text = text);
            Bind(_viewModel.RateWhileRetiredValue, text => _rateWhileRetired.Text = text);
            Bind(_viewModel.InflationValue, text => _inflation.Text = text);
            Bind(_viewModel.LifeExpectancyValue, text => _lifeExpectancy.Text = text);
            Bind(_viewModel.IncludeSocSecValue, text => _socSec.Text = text);
            Bind(_viewModel.MaritalStatusValue, text => _married.Text = text);
            Bind(_viewModel.ShowBottomSheet, _bottomSheet.ShowBottomBar);
            Bind(_viewModel.ShowLoadingIndicatorEvent, ShowLoadingSpinner);
            Bind(_viewModel.Error, Activity.PresentAlertDialog);
        }

        private void SetUserActionHandlers()
        {
            _rateBorder.SetOnClickListener(new ViewClickListener(_rateValue.TextView.FocusAndShowKeyboard));
            _rateValue.TextView.SetOnEditorActionListener(new EditTextActionListener(() =>
            {
                _viewModel.OnRateEntered(_rateValue.TextView.Text);
                FinishEditing(_rateValue.TextView);
            }));
            _rateValue.TextView.OnFocusChangeListener = new FocusChangedListener(_viewModel.OnRateValueFocusChanged);
            _rateSlider.SetOnTouchListener(new ViewTouchListener((view, motionEvent) =>
            {
                HandleSliderTouch(motionEvent);
                return false;
            }));
            _rateSlider.SetOnSeekBarChangeListener(new SliderListener(_viewModel.OnSliderChanging,
                onTouchUp: () => _viewModel.OnSliderDoneChanging(_rateSlider.Progress)));

            SetFieldHandlers(_salary, _salaryTouch, _viewModel.OnSalaryEntered, _viewModel.OnSalaryValueFocusChanged);
            SetFieldHandlers(_retirementAge, _retirementAgeTouch, _viewModel.OnRetirementAgeEntered, _viewModel.OnRetirementAgeValueFocusChanged);
            SetFieldHandlers(_outsideAssets, _outsideAssetsTouch, _viewModel.OnOutsideAssetsEntered, _viewModel.OnOutsideAssetsValueFocusChanged);

            _seeHowLink.SetOnClickListener(new ViewClickListener(_viewModel.OnSeeHowWeCalculatePressed));
            _bottomSheet.SetButtonHandlers(HandleSavePressed, _viewModel.OnCancelPressed);
        }

        private void SetFieldHandlers(TextFormatWrapper<AppCompatEditText> field, Android.Views.View touch,
            System.Action<string> onEntered, System.Action<bool> onFocusChanged)
        {
            touch.SetOnClickListener(new ViewClickListener(field.TextView.FocusAndShowKeyboard));
            field.TextView.OnFocusChangeListener = new FocusChangedListener(onFocusChanged);
            field.TextView.SetOnEditorActionListener(new EditTextActionListener(() =>
            {
                onEntered(field.TextView.Text);
                FinishEditing(field.TextView);
            }));
        }

        private void Bind<T>(System.IObservable<T> source, System.Action<T> onNext)
        {
            source.ObserveOnCurrentThread().SafeSubscribe(onNext).AddToCompositeDisposable(_disposable);
        }
    }
}
