/*
 * Routes user input on the savings rate tab to its view model. Unlike the retirement calculator,
 * the rate text is reported on every edit as a before/after pair. The keyboard action only ends
 * editing. The typed text reaches OnRateTextEntered through the focus listener's second callback.
 */
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;

namespace AndroidApp.Source.App.SavingsRate
{
    public sealed partial class SavingsRateTabFragment
    {
        private void SetUserActionHandlers()
        {
            _rateBorder.SetOnClickListener(new ViewClickListener(_rateValue.TextView.FocusAndShowKeyboard));
            _rateValue.AddListener((before, after) => _viewModel.OnRateTextChanged(before, after));
            _rateValue.TextView.SetOnEditorActionListener(new EditTextActionListener(() => FinishEditing(_rateValue.TextView)));
            _rateValue.TextView.OnFocusChangeListener = new FocusChangedListener(_viewModel.OnRateValueFocusChanged,
                () => _viewModel.OnRateTextEntered(_rateValue.TextView.Text));
            _rateSlider.SetOnTouchListener(new ViewTouchListener((view, motionEvent) =>
            {
                HandleSliderTouch();
                return false;
            }));
            _rateSlider.SetOnSeekBarChangeListener(new SliderListener(_viewModel.OnSliderChanging,
                onTouchUp: () => _viewModel.OnSliderDoneChanging(_rateSlider.Progress)));
        }
    }
}
