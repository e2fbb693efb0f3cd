/*
 * Describes a set of savings rate edits for one plan and builds request payloads from them.
 * ToApiChangesData lists the new values. ToApiConsequenceRequestData lists the previous values
 * together with a balance. ToApiData wraps the payloads it is given with the plan IId.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class SavingsRateChange
    {
        public long IId { get; set; }
        public List<SavingsRate> SavingsRates { get; set; }

        public class SavingsRate
        {
            /// <summary>
            /// True when the edited Value differs from PreviousValue; a PreviousValue of 5 and a
            /// Value of 6 gives true.
            /// </summary>
            public bool Changed { get => PreviousValue != Value; }
            public SavingsRateModel.DeferralTaxType DeferralTaxType { get; set; }
            public SavingsRateModel.DeferralType DeferralType { get; set; }
            public long MoneyTypeNumber { get; set; }
            public decimal PreviousValue { get; set; }
            public decimal Value { get; set; }
            public string MoneyTypeName { get; set; }
        }

        /// <summary>
        /// The payloads are placed exactly as passed in. ConsequenceRequest is null when the second
        /// argument is omitted.
        /// </summary>
        public object ToApiData(object changes, object consequenceRequest = null)
        {
            return new
            {
                IId,
                Changes = changes,
                ConsequenceRequest = consequenceRequest,
            };
        }

        public object ToApiChangesData()
        {
            // Includes every entry in SavingsRates, changed or not. It returns a deferred Select,
            // so SavingsRates is read only when the result is enumerated.
            return SavingsRates.Select((change) => new
            {
                type = change.DeferralType.GetDescription(),
                moneyTypeNumber = change.MoneyTypeNumber,
                value = change.Value,
            });
        }

        public object ToApiConsequenceRequestData(decimal balance)
        {
            return new
            {
                currentTotalBalance = balance,
                changes = SavingsRates.Select((rate) => new
                {
                    currentAfterTaxAmount = rate.DeferralType == SavingsRateModel.DeferralType.Dollar ? (decimal?) rate.PreviousValue : null,
                    moneyTypeName = rate.MoneyTypeName,
                    moneyTypeNumber = rate.MoneyTypeNumber,
                    currentPercentageAmount = rate.DeferralType != SavingsRateModel.DeferralType.Dollar ? (decimal?) rate.PreviousValue : null,
                    taxType = rate.DeferralTaxType.GetDescription()
                })
            };
        }
    }
}
