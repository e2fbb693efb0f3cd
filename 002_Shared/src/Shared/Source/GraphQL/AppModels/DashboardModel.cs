/*
 * Converts the GraphQL dashboard response into the app's dashboard model. The configuration's card
 * and feature types become enum lists, and each employee node becomes one Plan. String enum values
 * go through MapEnum: unmapped cards and features are dropped, while unmapped plan fields fall
 * back to fixed defaults. Setters are private or internal, so values are set only during this
 * mapping or elsewhere in this assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.DashboardResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class DashboardModel
    {
        public List<CardType> Cards { get; private set; }
        public List<FeatureType> Features { get; private set; }
        public List<Plan> Plans { get; private set; }

        /// <summary>
        /// Expects Data, its Configuration with Cards and Features, and Plans.Nodes to be present;
        /// only the nested plan fields are null-checked. FilterNonNull removes types for which
        /// MapEnum yields null.
        /// </summary>
        public static DashboardModel FromApiData(DashboardResponse apiData)
        {
            return new DashboardModel
            {
                Cards = apiData.Data.Configuration.Cards.Select(it => it.CardType.MapEnum<CardType>()).FilterNonNull().ToListOrEmpty(),
                Features = apiData.Data.Configuration.Features.Select(it => it.FeatureType.MapEnum<FeatureType>()).FilterNonNull().ToListOrEmpty(),
                Plans = apiData.Data.Plans.Nodes.Select(FromApiData).ToListOrEmpty()
            };
        }

        /// <summary>
        /// Same name as the public overload; Select(FromApiData) picks this one because its
        /// elements are Employee.
        /// </summary>
        private static Plan FromApiData(Employee apiData)
        {
            return new Plan
            {
                IId = apiData.IId,
                PlanName = apiData.PlanName,
                PlanId = apiData.PlanId,
                CustomerServiceNumber = apiData.CustomerServiceNumber,
                PlanBrand = apiData.PlanBrand?.Brand.MapEnum<BrandIdentifier>() ?? default(BrandIdentifier),
                FundDisclaimer = apiData.PlanBrand?.FundDisclaimerText,
                FinancialSummary = apiData.FinancialSummary?.Balance?.Select(it => new BalanceAsOfDate
                {
                    Amount = it.Amount,
                    BalanceDate = it.BalanceDate,
                    PriceDate = it.PriceDate
                }).ToListOrEmpty() ?? new List<BalanceAsOfDate>(),
                PlanIsInConversion = apiData.PlanAvailabilityInformation?.IsInConversion ?? false,
                PlanIsShutOff = apiData.PlanAvailabilityInformation?.IsShutOff ?? false,
                Status = apiData.Status.MapEnum<AccountStatus>() ?? AccountStatus.Active,
                CanViewSavingsRates = apiData.FinancialSummary?.SavingsRate?.Deferrals?.Any() ?? false,
                ShouldShowRetirementOutlook = apiData.RetirementOutlook?.IsAvailable ?? false
            };
        }

        public class Plan
        {
            public long IId { get; internal set; }
            public string PlanName { get; internal set; }
            public string PlanId { get; internal set; }
            public string CustomerServiceNumber { get; internal set; }
            public BrandIdentifier PlanBrand { get; internal set; }
            public string FundDisclaimer { get; internal set; }
            public List<BalanceAsOfDate> FinancialSummary { get; internal set; }
            public bool PlanIsInConversion { get; internal set; }
            public bool PlanIsShutOff { get; internal set; }
            public AccountStatus Status { get; internal set; }
            public bool CanViewSavingsRates { get; internal set; }
            public bool ShouldShowRetirementOutlook { get; internal set; }
        }

        public class BalanceAsOfDate
        {
            public decimal Amount { get; internal set; }
            public DateTime? BalanceDate { get; internal set; }
            public DateTime? PriceDate { get; internal set; }
        }

        public enum CardType
        {
            Balance,
            RateOfReturn,
            SavingsRate,
            FinancialLiteracyContent,
            RecentActivity,
            RetirementOutlook,
            Disclosure
        }

        public enum FeatureType
        {
            Investments,
            UpdateSavingsRate,
            VestedBalances
        }

        public enum AccountStatus
        {
            Active,
            Terminated
        }

        /// <summary>
        /// The order matters for the fallback: EmployeeMobile is first, so it is the default used
        /// above.
        /// </summary>
        public enum BrandIdentifier
        {
            EmployeeMobile,
            PritaTra401K,
            Rplink,
            Ml,
            SolveLio,
            Mutual,
            BralenoSachs,
            Alletro,
            Fisher,
            Synergy,
            Vanguard,
            Central_1st_Financial,
            Valvolix_Mutual_Group,
            Insurance_Center,
            Norvino_1st_Financial,
            Valvolix_Family_Insurance,
            Selvonia_Valley_Insurance,
            Mid_Coast,
            JALVAREX,
            Bravivo_Federal,
            AlmeVio_Federal,
            Insurance_Pros
        }
    }
}
