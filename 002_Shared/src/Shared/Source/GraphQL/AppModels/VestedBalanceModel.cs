/*
 * Builds the app's vested-balance model from a GraphQL response. FromApiData reads the first
 * plan's financial summary and copies its totals, its loan figures and one entry per money type
 * into a model whose setters are private or internal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.VestedBalanceResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class VestedBalanceModel
    {
        public long PlanIid { get; private set; }
        public decimal Balance { get; private set; }
        public decimal TotalVestedBalance { get; private set; }
        public decimal TotalLoanBalance { get; private set; }
        public decimal? BalanceAfterLoanRepayment { get; private set; }
        public DateTime? VestedBalanceDate { get; private set; }
        /// <summary>
        /// Starts as an empty list, so a model made with the public constructor has no null list.
        /// </summary>
        public List<VestedBalanceByMoneyTypes> VestedBalanceList { get; private set; } = new List<VestedBalanceByMoneyTypes>();

        public static VestedBalanceModel FromApiData(VestedBalanceResponse apiData)
        {
            // First throws if the response has no plan nodes; any plans after the first are
            // ignored.
            var plan = apiData.Data.Plans.Nodes.First();
            var summary = plan.FinancialSummary;
            // A missing loan balance becomes 0, while a missing after-repayment balance stays
            // null, and the balance date is the vested total's date. Each money type's status
            // string goes through MapEnum, and a null result becomes Unknown; for example, an
            // unrecognized status yields Unknown, which LocalizedName then shows as empty text.
            return new VestedBalanceModel
            {
                PlanIid = plan.IId,
                Balance = summary.TotalBalance.Amount,
                TotalVestedBalance = summary.TotalVestedBalance.Amount,
                TotalLoanBalance = summary.TotalLoanBalance?.Amount ?? 0,
                BalanceAfterLoanRepayment = summary.VestedBalanceAfterLoanRepayment?.Amount,
                VestedBalanceDate = summary.TotalVestedBalance.BalanceDate,
                VestedBalanceList = summary.VestedBalanceByMoneyTypes.Select(it => new VestedBalanceByMoneyTypes
                {
                    Amount = it.Balance.Amount,
                    VestedBalance = it.VestedBalance,
                    VestedPercentage = it.VestedPercentage,
                    MoneyTypeName = it.MoneyTypeName,
                    VestingStatus = it.VestingStatus.MapEnum<VestingStatus>() ?? VestingStatus.Unknown
                }).ToListOrEmpty()
            };
        }

        public class VestedBalanceByMoneyTypes
        {
            public decimal Amount { get; internal set; }
            public decimal VestedBalance { get; internal set; }
            public decimal VestedPercentage { get; internal set; }
            public string MoneyTypeName { get; internal set; }
            public VestingStatus VestingStatus { get; internal set; }
        }

        public enum VestingStatus
        {
            Fullyvested,
            Partiallyvested,
            Notvested,
            Unknown
        }
    }
}
