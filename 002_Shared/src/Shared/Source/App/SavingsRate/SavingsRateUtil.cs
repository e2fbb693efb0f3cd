/*
 * Converts savings rates between the decimal values on the models and the whole numbers and text
 * used for editing and display. It also decides whether a plan's rates are in dollars, maps
 * exceptions to alert data and builds the rows of the review list. For display, a decimal goes
 * through MapSavingsRateToInt and then FormatValueTypeFromInt, with dollar text also passing
 * through FormatStringWithValueType. For input, text goes back through MapStringToSavingsRateInt
 * and then MapIntToSavingsRate. The class holds no state beyond its constants.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Shared.Resources.Localization;
using Shared.Source.Api.Veldania;
using Shared.Source.Api.Support;
using Shared.Source.App.Base;
using Shared.Source.App.Shared;
using Shared.Source.GraphQL.AppModels;
using static Shared.Source.GraphQL.AppModels.SavingsRateChange;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.SavingsRate
{
    public static class SavingsRateUtil
    {
        public const int MaxDollarAmount = 9999;
        /// <summary>
        /// Besides capping percentages, this is the scale between stored fractions and whole
        /// percents: 0.06 maps to 6 and 6 maps back to 0.06.
        /// </summary>
        public const int MaxPercentage = 100;
    
        public const int MinimumSliderPercentValue = 0;
        public const int MaximumSliderPercentValue = 20;
    
        public const int MinimumSliderDollarValue = 0;
        public const int MaximumSliderDollarValue = 500;
    
        /// <summary>
        /// List.Find returns the first deferral with the matching tax type, or null when none
        /// matches.
        /// </summary>
        public static GraphQL.AppModels.SavingsRateModel.Deferral
            FindTaxType(
                this List<GraphQL.AppModels.SavingsRateModel.Deferral> list,
                GraphQL.AppModels.SavingsRateModel.DeferralTaxType type) =>
            list.Find(it => it.TaxType == type);

        public static GraphQL.AppModels.SavingsRateChange.SavingsRate
            FindTaxType(
                this List<GraphQL.AppModels.SavingsRateChange.SavingsRate> list,
                GraphQL.AppModels.SavingsRateModel.DeferralTaxType type) =>
            list.Find(it => it.DeferralTaxType == type);

        /// <summary>
        /// A positive dollar amount on any deferral means dollars. Otherwise the plan counts as
        /// dollars only when no deferral has a positive percentage and the plan does not support
        /// percent. For example, all amounts at zero with percent supported gives false.
        /// </summary>
        public static bool SavingsRatesAreInDollars(this GraphQL.AppModels.SavingsRateModel.Plan apiData) =>
            apiData.Deferrals.Exists(it => it.DollarAmount > 0) ||
            (!apiData.Deferrals.Exists(it => it.PercentageAmount > 0) &&
             !apiData.SupportedDeferralTypes.Contains(GraphQL.AppModels.SavingsRateModel.DeferralType.Percent));

        /// <summary>
        /// Returns the empty string for any type other than Percent or Dollar. The percent sign
        /// goes after the number and the dollar sign before it.
        /// </summary>
        public static string FormatValueTypeFromInt(int amount, GraphQL.AppModels.SavingsRateModel.DeferralType valueType,
            bool includingSymbol = false)
        {
            switch (valueType)
            {
                case GraphQL.AppModels.SavingsRateModel.DeferralType.Percent:
                    return string.Format("{0:0}", amount) + (includingSymbol ? "%" : "");
                case GraphQL.AppModels.SavingsRateModel.DeferralType.Dollar:
                    return (includingSymbol ? "$" : "") + string.Format("{0:0}", amount);
                default:
                    return "";
            }
        }

        public static string FormatStringWithValueType(string value, GraphQL.AppModels.SavingsRateModel.DeferralType valueType,
            bool includingSymbol = false)
        {
            // Only dollar text is reformatted. Percent text, and text of any other type, is
            // returned exactly as given.
            return valueType == GraphQL.AppModels.SavingsRateModel.DeferralType.Dollar ? FormatStringToDollars(value, includingSymbol) : value;
        }

        private static string FormatStringToDollars(string value, bool includingSymbol)
        {
            // decimal.TryParse here uses the current culture. A failed parse leaves number at 0,
            // so text that cannot be parsed is shown as a zero dollar value.
            decimal.TryParse(value, out var number);

            return number.ToDollarValueString(0, includingSymbol ? "$" : "");
        }

        /// <summary>
        /// The cast truncates toward zero, so 0.075 as a percent becomes 7 and 12.9 dollars becomes
        /// 12.
        /// </summary>
        public static int MapSavingsRateToInt(this decimal savingsRate, GraphQL.AppModels.SavingsRateModel.DeferralType valueType) =>
            valueType == GraphQL.AppModels.SavingsRateModel.DeferralType.Percent
                ? (int) (savingsRate * MaxPercentage)
                : (int) savingsRate;

        /// <summary>
        /// This is the inverse of MapSavingsRateToInt for whole values only. The 0.075 → 7 → 0.07
        /// round trip loses the fraction.
        /// </summary>
        public static decimal MapIntToSavingsRate(int savingsRateInt, GraphQL.AppModels.SavingsRateModel.DeferralType valueType) =>
            valueType == GraphQL.AppModels.SavingsRateModel.DeferralType.Percent
                ? savingsRateInt / (decimal) MaxPercentage
                : savingsRateInt;

        public static string MapSavingsRateIntToString(int savingsRate, GraphQL.AppModels.SavingsRateModel.DeferralType valueType,
            bool includingSymbol = false)
        {
            // For dollars the symbol is held back at this step, so the plain digits reach
            // FormatStringToDollars, which adds the symbol itself. Text such as "$1500" would fail
            // its decimal.TryParse and show as zero. For percent, 6 becomes "6%" here and passes
            // through unchanged.
            var rateString = FormatValueTypeFromInt(savingsRate, valueType,
                includingSymbol && valueType != GraphQL.AppModels.SavingsRateModel.DeferralType.Dollar);

            return FormatStringWithValueType(rateString, valueType, includingSymbol);
        }

        public static int MapStringToSavingsRateInt(string rateString,
            GraphQL.AppModels.SavingsRateModel.DeferralType valueType)
        {
            switch (valueType)
            {
                case GraphQL.AppModels.SavingsRateModel.DeferralType.Dollar:
                    // With AllowThousands and the invariant culture, "1,500" parses to 1500. A
                    // symbol, a sign or surrounding spaces make the parse fail, and failure
                    // returns 0.
                    int.TryParse(rateString, NumberStyles.AllowThousands, CultureInfo.InvariantCulture,
                        out var dollarNumber);
                    return dollarNumber;
                case GraphQL.AppModels.SavingsRateModel.DeferralType.Percent:
                    int.TryParse(rateString, NumberStyles.AllowThousands, CultureInfo.InvariantCulture,
                        out var percentNumber);
                    return percentNumber;
            }

            // Deferral types other than Dollar and Percent give 0.
            return 0;
        }

        public static string MapSavingsRateDecimalToString(decimal savingsRate,
            GraphQL.AppModels.SavingsRateModel.DeferralType deferralType)
        {
            // 0.06 as a percent gives "6%" and 250 in dollars gives "$250". This path goes only
            // through FormatValueTypeFromInt, unlike the dollar path in MapSavingsRateIntToString.
            var savingsRateInt = MapSavingsRateToInt(savingsRate, deferralType);

            return FormatValueTypeFromInt(savingsRateInt, deferralType, true);
        }

        public static AlertViewData MapExceptionToErrorAlertViewData(this Exception exception,
            Action networkOkHandler = null, Action unexpectedOkHandler = null)
        {
            // An exception that is not a BaseException, or one whose ErrorType is null, falls to
            // the default case below.
            var errorType = (exception as BaseException)?.ErrorType;

            switch (errorType)
            {
                // ErrorType is matched by its runtime enum type, so each exception family is
                // handled by its own inner switch.
                case VeldaniaApiException.ExceptionType type:
                    switch (type)
                    {
                        case VeldaniaApiException.ExceptionType.VerifySavingsRateNotAllowed:
                            return new AlertViewData
                            {
                                Message = LocalizedStrings.Savings_Rate_Error_Not_Allowed,
                                PrimaryButtonText = LocalizedStrings.OK,
                                PrimaryButtonAction = unexpectedOkHandler
                            };
                        default:
                            return new AlertViewData
                            {
                                Message = LocalizedStrings.Savings_Rate_Error_Other,
                                PrimaryButtonText = LocalizedStrings.OK,
                                PrimaryButtonAction = unexpectedOkHandler
                            };
                    }
                // Only these three connectivity failures show the processing-request message and
                // use networkOkHandler. Every other case uses unexpectedOkHandler. Either handler
                // may be null when the caller passes none.
                case NetworkException.ExceptionType type:
                    switch (type)
                    {
                        case NetworkException.ExceptionType.NoNetworkConnection:
                        case NetworkException.ExceptionType.ServerTimeout:
                        case NetworkException.ExceptionType.CertPinningFailure:
                            return new AlertViewData
                            {
                                Message = LocalizedStrings.Error_Processing_Request_Message,
                                PrimaryButtonText = LocalizedStrings.OK,
                                PrimaryButtonAction = networkOkHandler
                            };
                        default:
                            return new AlertViewData
                            {
                                Message = LocalizedStrings.Savings_Rate_Error_Other,
                                PrimaryButtonText = LocalizedStrings.OK,
                                PrimaryButtonAction = unexpectedOkHandler
                            };
                    }
                default:
                    return new AlertViewData
                    { 
                        Message = LocalizedStrings.Savings_Rate_Error_Other,
                        PrimaryButtonText = LocalizedStrings.OK,
                        PrimaryButtonAction = unexpectedOkHandler
                    };
            }
        }

        public static SavingsRateItemViewData MapSavingsRateToItemData(GraphQL.AppModels.SavingsRateChange.SavingsRate savingsRate)
        {
            // The previous value is shown only when the rate has changed. Otherwise the item gets
            // null for it.
            var previousSavingsRateText = savingsRate.Changed
                ? MapPreviousSavingsRateDecimalToString(savingsRate.PreviousValue, savingsRate.DeferralType)
                : null;


            // The label is the tax type's localized name with a colon appended.
            return new SavingsRateItemViewData(savingsRate.DeferralTaxType.LocalizedNameForDeferrals() + ":",
                MapSavingsRateDecimalToString(savingsRate.Value, savingsRate.DeferralType),
                previousSavingsRateText);
        }

        private static string MapPreviousSavingsRateDecimalToString(decimal previousSavingsRate,
            GraphQL.AppModels.SavingsRateModel.DeferralType deferralType)
        {
            var previousSavingsRateText = MapSavingsRateDecimalToString(previousSavingsRate, deferralType);

            // The template is upper-cased under the current culture before the value is inserted,
            // so the formatted rate keeps its own casing.
            return string.Format(LocalizedStrings.Savings_Rate_Review_Previous_Value_Text.ToUpper(), previousSavingsRateText);
        }

        public enum RateColorValues
        {
            Grey,
            Red,
            Blue,
            Green
        }
    }
}
