/*
 * View model for one tab that edits a single deferral, either as a dollar amount or as a
 * percentage. The current rate is held as an int in one BehaviorSubject. Slider moves, entered
 * text and revert all write to it, and the displayed text, slider position, change state and
 * colours are all derived from it. Typing only reformats the text stream, and the int changes when
 * the text is entered. For dollar deferrals the slider runs in steps of ten of that int. Text and
 * slider focus are merged, and the merged focus decides whether the border is grey or shows the
 * state colour.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.App.Base;
using static Shared.Source.GraphQL.AppModels.SavingsRateModel;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using static Shared.Source.App.SavingsRate.SavingsRatePageViewModel.SavingsRateStates;

namespace Shared.Source.App.SavingsRate
{
    public class SavingsRatePageViewModel : IViewModel
    {
        public readonly string TabTitle;
        public readonly string DescriptionTitle;
        public readonly string DescriptionCopy;
        
        /// <summary>
        /// Both flags are false for any DeferralType other than Dollar or Percent.
        /// </summary>
        public readonly bool ShowDollarSign;
        public readonly bool ShowPercentSign;
        
        public readonly int SliderMin;
        public readonly int SliderMax;
        public readonly string SliderMinLabel;
        public readonly string SliderMaxLabel;

        public readonly IObservable<string> RateValue;
        public readonly IObservable<int> RateSliderPosition;

        public readonly IObservable<SavingsRateUtil.RateColorValues> RateValueColor;
        public readonly IObservable<SavingsRateUtil.RateColorValues> RateSliderColor;
        public readonly IObservable<SavingsRateUtil.RateColorValues> RateBorderColor;
        public readonly IObservable<SavingsRateStates> SavingsRateState;

        public static string KeyboardDoneButtonText => LocalizedStrings.Done;

        public readonly DeferralType DeferralType;
        /// <summary>
        /// Kept so RevertToInitialValues can rebuild the starting rate from the same data.
        /// </summary>
        private readonly Deferral _initialDeferralData;

        /// <summary>
        /// This subject has two writers. The map from _updatedRateValue is one, and
        /// OnRateTextChanged is the other, so reformatted text can be shown while the numeric rate
        /// stays unchanged.
        /// </summary>
        private readonly ReplaySubject<string> _rateValue;
        /// <summary>
        /// Holds the rate as an int in the form produced by MapSavingsRateToInt. GetSavingsRate
        /// reads its Value, and every derived stream starts from it.
        /// </summary>
        private readonly BehaviorSubject<int> _updatedRateValue;
        private readonly BehaviorSubject<SavingsRateUtil.RateColorValues> _rateSliderColor = new BehaviorSubject<SavingsRateUtil.RateColorValues>(SavingsRateUtil.RateColorValues.Blue);
        private readonly BehaviorSubject<SavingsRateUtil.RateColorValues> _rateValueColor = new BehaviorSubject<SavingsRateUtil.RateColorValues>(SavingsRateUtil.RateColorValues.Blue);
        private readonly BehaviorSubject<SavingsRateUtil.RateColorValues> _rateBorderColor = new BehaviorSubject<SavingsRateUtil.RateColorValues>(SavingsRateUtil.RateColorValues.Grey);
            
        private readonly IAnalyticsController _analytics;
        /// <summary>
        /// Merges the focus of the text field and the slider into the one flag that RateBorderColor
        /// uses.
        /// </summary>
        private readonly FocusState _focusState = new FocusState();

        public SavingsRatePageViewModel(
            DeferralType deferralType,
            Deferral deferral,
            IAnalyticsController analytics)
        {
            _analytics = analytics;
            DeferralType = deferralType;
            _initialDeferralData = deferral;
            
            ShowDollarSign = DeferralType == DeferralType.Dollar;
            ShowPercentSign = DeferralType == DeferralType.Percent;
            
            TabTitle = deferral.TaxType.ShortLocalizedName();
            DescriptionTitle = GetDescriptionTitle(deferralType, deferral);
            DescriptionCopy = deferral.TaxType.LocalizedDescription();

            var sliderMin = MapDeferralTypeToMinimumSliderValue(deferralType);
            var sliderMax = MapDeferralTypeToMaximumSliderValue(deferralType);
            // The labels are built from the unscaled values, so they show real amounts even where
            // SliderMax is scaled down.
            SliderMinLabel = MapSliderValueToLabel(deferralType, sliderMin);
            SliderMaxLabel = MapSliderValueToLabel(deferralType, sliderMax);

            SliderMin = sliderMin;
            // SliderMax is given in slider units. For dollars it is divided by ten, so a raw
            // maximum of 500 becomes position 50.
            SliderMax = IsDollar() ? sliderMax / 10 : sliderMax;
            
            // Captured once as the baseline for SavingsRateState. Reverting pushes the same value
            // again.
            var initialRate = GetRateIntValue(deferralType, deferral);
            _updatedRateValue = new BehaviorSubject<int>(initialRate);
            _rateValue = _updatedRateValue
                .Select(MapRateIntValueToString)
                .AsReplaySubject();
            RateValue = _rateValue;
            // The rate is clamped to the raw slider range and then, for dollars, divided by ten.
            // With integer division a dollar int of 255 gives position 25. The entered rate can
            // therefore go past the slider's end while the slider sits at its limit.
            RateSliderPosition = _updatedRateValue
                .Select(it => it.Limit(sliderMin, sliderMax))
                .Select(it => IsDollar() ? it / 10 : it)
                .AsReplaySubject();

            // The current rate is compared with the constructor-time initialRate, so equal values
            // give Unchanged whatever path led to them. The ints are converted to float by the
            // parameter types.
            SavingsRateState = _updatedRateValue.Select(currentSavingsRate => MapCurrentSavingsRateToState(currentSavingsRate, initialRate));

            RateValueColor = SavingsRateState.Select(MapStateToColor);
            RateSliderColor = RateValueColor;
            // CombineLatest emits once both sides have a value. Both come from BehaviorSubjects,
            // so a subscriber gets a colour at once. While neither the text nor the slider has
            // focus the border is grey, and otherwise it takes the state colour.
            RateBorderColor = SavingsRateState.CombineLatest(_focusState.Isfocused)
                .Select(it =>
                {
                    if (!it.Item2)
                        return SavingsRateUtil.RateColorValues.Grey;
                    return  MapStateToColor(it.Item1);
                });
        }

        /// <summary>
        /// Pushing the original int resets the text, the slider and the state to Unchanged
        /// together. Focus is left as it is.
        /// </summary>
        public void RevertToInitialValues()
        {
            var rate = GetRateIntValue(DeferralType, _initialDeferralData);
            _updatedRateValue.OnNext(rate);
        }

        /// <summary>
        /// Reflects the last slider move, entered text or revert. Text that is typed but not yet
        /// entered is not included.
        /// </summary>
        public decimal GetSavingsRate()
        {
            return SavingsRateUtil.MapIntToSavingsRate(_updatedRateValue.Value, DeferralType);
        }

        /// <summary>
        /// Each setter stores its own flag and then emits the OR of both flags. This can repeat the
        /// same value, for example true, true while both are held.
        /// </summary>
        private class FocusState
        {
            private readonly BehaviorSubject<bool> _isFocused = new BehaviorSubject<bool>(false);

            public IObservable<bool> Isfocused => _isFocused;

            public bool RateIsSelected
            {
                set
                {
                    _rateIsSelected = value;
                    _isFocused.OnNext(_rateIsSelected || _sliderIsSelected);
                }
            }

            public bool SliderIsSelected
            {
                set
                {
                    _sliderIsSelected = value;
                    _isFocused.OnNext(_rateIsSelected || _sliderIsSelected);
                }
            }

            private bool _rateIsSelected;
            private bool _sliderIsSelected;
        }
        
        //Event handling

        public void SetUp(ISetupData setupData = null)
        {
        }

        public void ViewDidShow()
        {
        }

        public void TearDown()
        {
        }
        
        /// <summary>
        /// Marks the slider focused and turns its position back into the stored int. For dollars
        /// position 25 becomes 250, so the stored value moves in steps of ten.
        /// </summary>
        public void OnSliderChanging(int newValue)
        {
            _focusState.SliderIsSelected = true;
            var multipliedValue = IsDollar() ? newValue * 10 : newValue;
            _updatedRateValue.OnNext(multipliedValue);
        }

        /// <summary>
        /// Only clears the slider focus. The value needs no handling because each OnSliderChanging
        /// call has already pushed it.
        /// </summary>
        public void OnSliderDoneChanging(int newValue)
        {
            _focusState.SliderIsSelected = false;
        }

        /// <summary>
        /// The formatted text goes to _rateValue and is returned so the caller can put it in the
        /// field. _updatedRateValue is not touched, so the state and colours wait for
        /// OnRateTextEntered.
        /// </summary>
        public string OnRateTextChanged(string before, string after)
        {
            var value = RateFormatter(before, after);
            _rateValue.OnNext(value);
            return value;
        }

        /// <summary>
        /// The entry is clamped to 0 up to MaxDollarAmount or MaxPercentage, not to the slider
        /// range, and only this path changes the numeric rate from typed text.
        /// </summary>
        public void OnRateTextEntered(string newRate)
        {
            var limit = IsDollar() ? SavingsRateUtil.MaxDollarAmount : SavingsRateUtil.MaxPercentage;
            var clampedRate = newRate.SafeParseToInt().Limit(0, limit);
            _updatedRateValue.OnNext(clampedRate);
        }

        public void OnRateValueFocusChanged(bool hasFocus)
        {
            // The focus flag is updated on both gaining and losing focus. The keyboard analytics
            // event fires only when focus is gained.
            _focusState.RateIsSelected = hasFocus;

            if (!hasFocus)
                return;
            
            _analytics.FireEvent(AnalyticsEvent.SavingsRateLaunchKeyboard);
        }

        /// <summary>
        /// When StringUtil.IsDeletingNonDigit reports a deletion of a non-digit, formatting runs
        /// again with after as the old text and the returned string as the new text. Otherwise the
        /// text is reduced to a decimal and parsed, with zero for bad input. It is then clamped to
        /// 0 up to the type's maximum, truncated to an int and formatted.
        /// </summary>
        private string RateFormatter(string before, string after)
        {
            if (StringUtil.IsDeletingNonDigit(before, after, out var retValue))
            {
                return RateFormatter(after, retValue);
            }

            var limit = IsDollar() ? SavingsRateUtil.MaxDollarAmount : SavingsRateUtil.MaxPercentage;
            return after.CleanDecimalString().SafeParseToDecimal(decimal.Zero).Limit(decimal.Zero, limit)
                .ToInt()
                .Transform(MapRateIntValueToString);
        }
        
        private string MapRateIntValueToString(int rate)
        {
            return SavingsRateUtil.MapSavingsRateIntToString(rate, DeferralType);
        }

        private bool IsDollar()
        {
            return DeferralType == DeferralType.Dollar;
        }
        
        //Static functions here to get initial values; otherwise the C# init queue gets confused

        private static string GetDescriptionTitle(DeferralType deferralType, Deferral deferral)
        {
            // The rate shown in the title comes from the deferral data, not from the current edit,
            // so the title does not follow the slider or the entered text.
            var descriptionTitleFormatString = GetDescriptionTitleFormatString(deferralType, deferral.TaxType);
            var rateIntValue = GetRateIntValue(deferralType, deferral);

            var rateValueType = SavingsRateUtil.FormatValueTypeFromInt(rateIntValue, deferralType);
            var taxName = deferral.TaxType.LowercasedLocalizedName();
            return string.Format(descriptionTitleFormatString, rateValueType, taxName);
        }

        /// <summary>
        /// AfterTax gets its own copy, while PreTax, Roth and Unknown share one copy per deferral
        /// type. Any other tax or deferral type gives an empty format string, so string.Format in
        /// GetDescriptionTitle returns an empty title.
        /// </summary>
        private static string GetDescriptionTitleFormatString(DeferralType deferralType, DeferralTaxType taxType)
        {
            switch (deferralType)
            {
                case DeferralType.Dollar:
                    return taxType switch
                    {
                        DeferralTaxType.AfterTax => LocalizedStrings.Savings_Rate_Dollar_Format_After_Tax_Copy,
                        DeferralTaxType.PreTax => LocalizedStrings.Savings_Rate_Dollar_Format_Copy,
                        DeferralTaxType.Roth => LocalizedStrings.Savings_Rate_Dollar_Format_Copy,
                        DeferralTaxType.Unknown => LocalizedStrings.Savings_Rate_Dollar_Format_Copy,
                        _ => ""
                    };
                case DeferralType.Percent:
                    return taxType switch
                    {
                        DeferralTaxType.AfterTax => LocalizedStrings.Savings_Rate_Percent_Format_After_Tax_Copy,
                        DeferralTaxType.PreTax => LocalizedStrings.Savings_Rate_Percent_Format_Copy,
                        DeferralTaxType.Roth => LocalizedStrings.Savings_Rate_Percent_Format_Copy,
                        DeferralTaxType.Unknown => LocalizedStrings.Savings_Rate_Percent_Format_Copy,
                        _ => ""
                    };
                default:
                    return "";
            }
        }

        /// <summary>
        /// Deferral types other than Dollar read PercentageAmount. A missing amount counts as 0
        /// before it is converted to the int form.
        /// </summary>
        private static int GetRateIntValue(DeferralType deferralType, Deferral deferral)
        {
            return ((deferralType == DeferralType.Dollar
                      ? deferral.DollarAmount
                      : deferral.PercentageAmount) ?? 0)
                    .MapSavingsRateToInt(deferralType);
        }
        
        private static SavingsRateStates MapCurrentSavingsRateToState(float currentValue, float initialValue)
        {
            // For example, an initial value of 5 and a current value of 3 give Decreased, and
            // returning to 5 gives Unchanged.
            return currentValue < initialValue ? Decreased : currentValue > initialValue ? Increased : Unchanged;
        }

        private static SavingsRateUtil.RateColorValues MapStateToColor(SavingsRateStates state)
        {
            switch (state)
            {
                case Increased:
                    return SavingsRateUtil.RateColorValues.Green;
                case Decreased:
                    return SavingsRateUtil.RateColorValues.Red;
                case Unchanged:
                    return SavingsRateUtil.RateColorValues.Blue;
                // Reached only for a value outside the three named states.
                default:
                    return SavingsRateUtil.RateColorValues.Grey;
            }
        }

        private static int MapDeferralTypeToMinimumSliderValue(DeferralType type)
        {
            return type == DeferralType.Dollar ? SavingsRateUtil.MinimumSliderDollarValue : SavingsRateUtil.MinimumSliderPercentValue;
        }

        private static int MapDeferralTypeToMaximumSliderValue(DeferralType type)
        {
            return type == DeferralType.Dollar ? SavingsRateUtil.MaximumSliderDollarValue : SavingsRateUtil.MaximumSliderPercentValue;
        }

        private static string MapSliderValueToLabel(DeferralType type, int value)
        {
            // The extra true argument selects the label formatting of FormatValueTypeFromInt for
            // the slider ends.
            return SavingsRateUtil.FormatValueTypeFromInt(value, type, true);
        }

        public enum SavingsRateStates
        {
            Increased,
            Decreased,
            Unchanged
        }
    }
}
