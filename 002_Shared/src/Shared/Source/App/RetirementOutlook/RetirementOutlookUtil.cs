/*
 * Stateless helpers for the retirement-outlook flow that work only from their arguments. They
 * build the analytics parameter listing changed fields, turn save errors into alerts, and convert
 * a plan's deferrals into a savings-rate change request carrying the new pre-tax rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.Api.Support;
using Shared.Source.App.Base;
using Shared.Source.App.SavingsRate;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.RetirementOutlook
{
    public static class RetirementOutlookUtil
    {
        /// <summary>
        /// Compares each original value with its override and joins the descriptions of the changed
        /// fields with commas, e.g. an edited salary and age give their two descriptions separated
        /// by a comma; returns null when nothing differs.
        /// </summary>
        public static EventParameter GetChangesParam(this IRetirementOutlookDataRepository repo)
        {
            var changesList = new List<string>();

            if (repo.OriginalAssets != repo.Data.OutsideAssets)
            {
                changesList.Add(EventParameter.Value.Assets.GetDescription());
            }

            if (repo.OriginalSalary != repo.Data.Salary)
            {
                changesList.Add(EventParameter.Value.Salary.GetDescription());
            }

            if (repo.OriginalRetirementAge != repo.Data.RetirementAge)
            {
                changesList.Add(EventParameter.Value.Age.GetDescription());
            }

            // The override rate is a fraction and the original is whole percent, so it is scaled
            // by 100 and truncated; a null savings rate makes the lifted comparison true and
            // counts as a change.
            if (repo.OriginalPreTaxRate != (int?) (repo.Data.SavingsRate * 100))
            {
                changesList.Add(EventParameter.Value.PreTaxSavingsRate.GetDescription());
            }

            if (changesList.Count > 0)
            {
                return new EventParameter(EventParameter.Name.RetirementOutlookChanges,
                    string.Join(",", changesList));
            }

            return null;
        }

        /// <summary>
        /// Checks network errors first, then the not-allowed API error; anything else, including
        /// other types of those exceptions, falls through to the generic alert. Each alert's OK
        /// button fires its own analytics event.
        /// </summary>
        public static AlertViewData MapApiError(IAnalyticsController analytics, Exception e)
        {
            if (e is NetworkException networkException)
            {
                if (networkException.ErrorType is NetworkException.ExceptionType type)
                {
                    // Relies on enum order: every network error type whose value is at or below
                    // CertPinningFailure gets the processing-request message.
                    if (type <= NetworkException.ExceptionType.CertPinningFailure)
                    {
                        return new AlertViewData
                        {
                            Message = LocalizedStrings.Error_Processing_Request_Message,
                            PrimaryButtonText = LocalizedStrings.OK,
                            PrimaryButtonAction = () => analytics.FireEvent(AnalyticsEvent.RetOutlookErrorNoConnection)
                        };
                    }
                }
            }

            if (e is VeldaniaApiException apiException)
            {
                if (apiException.ErrorType is VeldaniaApiException.ExceptionType type)
                {
                    if (type == VeldaniaApiException.ExceptionType.VerifySavingsRateNotAllowed)
                    {
                        return new AlertViewData()
                        {
                            Message = LocalizedStrings.Savings_Rate_Error_Not_Allowed,
                            PrimaryButtonText = LocalizedStrings.OK,
                            PrimaryButtonAction = () => analytics.FireEvent(AnalyticsEvent.RetOutlookRateErrorPlan)
                        };
                    }
                }
            }
            
            return new AlertViewData()
            {
                Message = LocalizedStrings.Savings_Rate_Error_Other,
                PrimaryButtonText =  LocalizedStrings.OK,
                PrimaryButtonAction =  () => analytics.FireEvent(AnalyticsEvent.RetOutlookErrorUnexpected)
            };
            
        }

        /// <summary>
        /// Every deferral keeps its tax type, money type and previous value; only pre-tax deferrals
        /// get the new rate, and the rest resubmit their previous value. The whole plan uses
        /// dollars or percent according to the plan's setting.
        /// </summary>
        public static SavingsRateChange MapSavingsRateChanges(int newPreTaxRate, SavingsRateModel.Plan data)
        {
            var valueType = data.SavingsRatesAreInDollars() ? SavingsRateModel.DeferralType.Dollar : SavingsRateModel.DeferralType.Percent;

            var changeData = data.Deferrals.Select(it =>
            {
                int? newRate = it.TaxType == SavingsRateModel.DeferralTaxType.PreTax ? newPreTaxRate : null;
                return MapDeferralDataToChangeData(valueType, it, newRate);
            }).ToListOrEmpty();

            return new SavingsRateChange
            {
                IId = data.IId,
                SavingsRates = changeData
            };
        }

        private static SavingsRateChange.SavingsRate MapDeferralDataToChangeData(SavingsRateModel.DeferralType valueType, SavingsRateModel.Deferral data, int? newRate = null)
        {
            // The previous value is the dollar or percent amount matching the plan's unit; a
            // missing amount becomes 0.
            var prev = (valueType == SavingsRateModel.DeferralType.Dollar) ? data.DollarAmount : data.PercentageAmount;

            // Whole percent becomes a fraction, e.g. 7 gives 0.07; with no new rate the previous
            // value is sent as both the old and the new value.
            var value = newRate?.Transform(it => it / 100M);
            
            return new SavingsRateChange.SavingsRate
            {
                DeferralTaxType = data.TaxType,
                DeferralType = valueType,
                MoneyTypeNumber = data.MoneyTypeNumber,
                MoneyTypeName = data.MoneyTypeName,
                PreviousValue = prev.GetValueOrDefault(),
                Value = value ?? prev.GetValueOrDefault()
            };
        }
    }
}
