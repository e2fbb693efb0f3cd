/*
 * Converts the GraphQL fund-details response into plans with their investment options. A fund
 * whose type maps to Model becomes a PlanModelFund with rebalance and target-mix data; every other
 * fund becomes a PlanFund with price data. Both kinds then receive the shared base fields through
 * PlanFundBase. String enums go through MapEnum with fixed fallbacks (Core, Other, Unclassified,
 * Unknown, Standard, Month, Nav). Unlike the dashboard mapping, the top level here tolerates a
 * missing response, data or plans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.FundDetailsResponse;
using Shared.Source.Util.Extensions;
using ApiPlanFund = Shared.Source.GraphQL.ResponseModels.FundDetailsResponse.IPlanFund;

namespace Shared.Source.GraphQL.AppModels
{
    public class FundDetailsModel
    {
        public List<Plan> Plans { get; private set; }

        /// <summary>
        /// A null response, Data or Plans gives an empty Plans list; when Plans is present, Nodes
        /// must be too, because Select is called on it.
        /// </summary>
        public static FundDetailsModel FromApiData(FundDetailsResponse apiData)
        {
            return new FundDetailsModel
            {
                Plans = apiData?.Data?.Plans?.Nodes.Select(FromApiData).ToListOrEmpty() ?? new List<Plan>()
            };
        }

        /// <summary>
        /// Missing InvestmentOptions or Funds give an empty list for the plan.
        /// </summary>
        private static Plan FromApiData(Employee apiData)
        {
            return new Plan
            {
                IId = apiData.IId,
                InvestmentOptions = apiData.InvestmentOptions?.Funds?.Select(FromApiData).ToListOrEmpty() ?? new List<IPlanFund>()
            };
        }

        /// <summary>
        /// The three FromApiData overloads are chosen by parameter type: employee, fund and
        /// performance detail.
        /// </summary>
        private static IPlanFund FromApiData(ApiPlanFund apiData)
        {
            // A missing or unmapped type counts as Core and so takes the PlanFund branch.
            var type = apiData.Type.MapEnum<FundType>() ?? FundType.Core;
            // Only Model builds a PlanModelFund; Core, Default and Subfund all build a PlanFund.
            // For a model fund, absent rebalance details stay null, while absent composition lists
            // become empty lists. Composition categories use AssetAllocationsModel's enum and fall
            // back to Other, and each sub-fund's TargetPercentage is stored as
            // ModelGoalMixPercentage. The cast to PlanFundBase gives both branches of the
            // conditional one type.
            var fund = type == FundType.Model
                ? new PlanModelFund
                {
                    RebalanceDetails = apiData.RebalanceDetails == null ? null : new RebalanceDetails
                    {
                        LastRebalanceDate = apiData.RebalanceDetails.LastRebalanceDate,
                        NextRebalanceDate = apiData.RebalanceDetails.NextRebalanceDate
                    },
                    TargetSubFundComposition = apiData.TargetSubFundComposition?.Select(it => new PercentageByTopCategory
                    {
                        TopCategory = it.TopCategory.MapEnum<AssetAllocationsModel.AssetTopCategory>() ?? AssetAllocationsModel.AssetTopCategory.Other,
                        Percentage = it.Percentage
                    }).ToListOrEmpty() ?? new List<PercentageByTopCategory>(),
                    TargetSubFundsInvestmentPercentages = apiData.TargetSubFundsInvestmentPercentages?.Select(it => new ModelSubFundPercentage
                    {
                        Id = it.Id,
                        Name = it.Name,
                        AssetTopCategory = it.AssetTopCategory.MapEnum<AssetTopCategory>() ?? AssetTopCategory.Other,
                        SubAssetCategory = it.SubAssetCategory.MapEnum<SubAssetCategory>() ?? SubAssetCategory.Unclassified,
                        ExpenseRatio = it.ExpenseRatio,
                        ModelGoalMixPercentage = it.TargetPercentage
                    }).ToListOrEmpty() ?? new List<ModelSubFundPercentage>()
                }
                : (PlanFundBase) new PlanFund
                {
                    // Price and PriceDate exist only on PlanFund, so model funds carry no price.
                    Price = apiData.Price,
                    PriceDate = apiData.PriceDate
                };
            // Shared fields are set after the branch, so both subclasses get them through
            // PlanFundBase's internal setters.
            fund.Id = apiData.Id;
            fund.Name = apiData.Name;
            fund.Ticker = apiData.Ticker;
            // Stores the mapped type with the Core fallback, not the raw string.
            fund.Type = type;
            // This uses the nested AssetTopCategory enum, not AssetAllocationsModel's; an unmapped
            // value falls back to Other.
            fund.AssetTopCategory = apiData.AssetTopCategory.MapEnum<AssetTopCategory>() ?? AssetTopCategory.Other;
            fund.SubAssetCategory = apiData.SubAssetCategory.MapEnum<SubAssetCategory>() ?? SubAssetCategory.Unclassified;
            fund.Description = apiData.Description;
            // Stays null when absent, with no empty-list fallback, unlike InvestmentOptions.
            fund.Disclaimers = apiData.Disclaimers?.ToList();
            fund.ExpenseRatio = apiData.ExpenseRatio;
            // Unmapped ratings become Unknown, which is kept apart from an explicit Norating.
            fund.MorningstarRating = apiData.MorningstarRating.MapEnum<MorningstarRating>() ?? MorningstarRating.Unknown;
            fund.MorningstarSecondaryBenchmark = apiData.MorningstarSecondaryBenchmark;
            fund.FactSheetUrl = apiData.FactSheetUrl;
            fund.ProspectusUrl = apiData.ProspectusUrl;
            fund.DalviTecFundLinkUrl = apiData.DalviTecFundLinkUrl;
            fund.InceptionDate = apiData.InceptionDate;
            fund.FundPerformanceClass = apiData.FundPerformanceClass.MapEnum<FundPerformanceClass>() ?? FundPerformanceClass.Standard;
            // Null when absent; each entry goes through the PerformanceDetail overload.
            fund.PastPerformance = apiData.PastPerformance?.Select(FromApiData).ToList();
            return fund;
        }

        /// <summary>
        /// The percentages are copied as nullable values; an unmapped time frame becomes Month and
        /// an unmapped type becomes Nav.
        /// </summary>
        private static PerformanceDetail FromApiData(ResponseModels.FundDetailsResponse.PerformanceDetail apiData)
        {
            return new PerformanceDetail
            {
                AsOfDate = apiData.AsOfDate,
                FiveYearsPercentage = apiData.FiveYearsPercentage,
                OneMonthPercentage = apiData.OneMonthPercentage,
                OneYearPercentage = apiData.OneYearPercentage,
                SevenDayYieldAsOfDate = apiData.SevenDayYieldAsOfDate,
                SevenDayYieldPercentage = apiData.SevenDayYieldPercentage,
                SinceInceptionPercentage = apiData.SinceInceptionPercentage,
                TenYearsPercentage = apiData.TenYearsPercentage,
                ThreeMonthsPercentage = apiData.ThreeMonthsPercentage,
                ThreeYearsPercentage = apiData.ThreeYearsPercentage,
                TimeFrame = apiData.TimeFrame.MapEnum<PerformanceTimeFrame>() ?? PerformanceTimeFrame.Month,
                Type = apiData.Type.MapEnum<PerformanceType>() ?? PerformanceType.Nav,
                YearToDatePercentage = apiData.YearToDatePercentage
            };
        }

        public class Plan
        {
            public long IId { get; internal set; }
            public List<IPlanFund> InvestmentOptions { get; internal set; }
        }

        /// <summary>
        /// Read-only view of a fund; only PlanFundBase, through its internal setters, fills these
        /// values.
        /// </summary>
        public interface IPlanFund
        {
            string Id { get; }
            string Name { get; }
            string Ticker { get; }
            FundType Type { get; }
            AssetTopCategory AssetTopCategory { get; }
            SubAssetCategory SubAssetCategory { get; }
            string Description { get; }
            List<string> Disclaimers { get; }
            decimal? ExpenseRatio { get; }
            MorningstarRating MorningstarRating { get; }
            string MorningstarSecondaryBenchmark { get; }
            string FactSheetUrl { get; }
            string ProspectusUrl { get; }
            string DalviTecFundLinkUrl { get; }
            DateTime? InceptionDate { get; }
            FundPerformanceClass FundPerformanceClass { get; }
            List<PerformanceDetail> PastPerformance { get; }
        }

        /// <summary>
        /// Abstract, so every fund is either a PlanFund or a PlanModelFund, chosen by its mapped
        /// type.
        /// </summary>
        public abstract class PlanFundBase : IPlanFund
        {
            public string Id { get; internal set; }
            public string Name { get; internal set; }
            public string Ticker { get; internal set; }
            public FundType Type { get; internal set; }
            public AssetTopCategory AssetTopCategory { get; internal set; }
            public SubAssetCategory SubAssetCategory { get; internal set; }
            public string Description { get; internal set; }
            public List<string> Disclaimers { get; internal set; }
            public decimal? ExpenseRatio { get; internal set; }
            public MorningstarRating MorningstarRating { get; internal set; }
            public string MorningstarSecondaryBenchmark { get; internal set; }
            public string FactSheetUrl { get; internal set; }
            public string ProspectusUrl { get; internal set; }
            public string DalviTecFundLinkUrl { get; internal set; }
            public DateTime? InceptionDate { get; internal set; }
            public FundPerformanceClass FundPerformanceClass { get; internal set; }
            public List<PerformanceDetail> PastPerformance { get; internal set; }
        }

        public class PlanFund : PlanFundBase
        {
            public decimal Price { get; internal set; }
            public DateTime? PriceDate { get; internal set; }
        }

        /// <summary>
        /// Adds the model's target mix by top category and per sub-fund, plus its rebalance dates.
        /// </summary>
        public class PlanModelFund : PlanFundBase
        {
            public RebalanceDetails RebalanceDetails { get; internal set; }
            public List<PercentageByTopCategory> TargetSubFundComposition { get; internal set; }
            public List<ModelSubFundPercentage> TargetSubFundsInvestmentPercentages { get; internal set; }
        }

        /// <summary>
        /// Both dates are non-nullable, so this object exists only when the response includes
        /// rebalance details.
        /// </summary>
        public class RebalanceDetails
        {
            public DateTime LastRebalanceDate { get; internal set; }
            public DateTime NextRebalanceDate { get; internal set; }
        }

        public class PercentageByTopCategory
        {
            /// <summary>
            /// Uses AssetAllocationsModel's category enum, unlike the nested AssetTopCategory used
            /// by funds.
            /// </summary>
            public AssetAllocationsModel.AssetTopCategory TopCategory { get; internal set; }
            public decimal Percentage { get; internal set; }
        }

        public class ModelSubFundPercentage
        {
            public string Id { get; internal set; }
            public string Name { get; internal set; }
            public AssetTopCategory AssetTopCategory { get; internal set; }
            public SubAssetCategory SubAssetCategory { get; internal set; }
            public decimal? ExpenseRatio { get; internal set; }
            public decimal ModelGoalMixPercentage { get; internal set; }
        }

        public class PerformanceDetail
        {
            public DateTime? AsOfDate { get; internal set; }
            public decimal? FiveYearsPercentage { get; internal set; }
            public decimal? OneMonthPercentage { get; internal set; }
            public decimal? OneYearPercentage { get; internal set; }
            public DateTime? SevenDayYieldAsOfDate { get; internal set; }
            public decimal? SevenDayYieldPercentage { get; internal set; }
            public decimal? SinceInceptionPercentage { get; internal set; }
            public decimal? TenYearsPercentage { get; internal set; }
            public decimal? ThreeMonthsPercentage { get; internal set; }
            public decimal? ThreeYearsPercentage { get; internal set; }
            public PerformanceTimeFrame TimeFrame { get; internal set; }
            public PerformanceType Type { get; internal set; }
            public decimal? YearToDatePercentage { get; internal set; }
        }

        public enum AssetTopCategory
        {
            Balanced,
            Bond,
            CapitalPreservation,
            Other,
            Stock
        }

        public enum SubAssetCategory
        {
            Annuity,
            Brokerageaccount,
            Companystock,
            Globalstock,
            Highyieldbond,
            Inflationprotectedbond,
            Insurance,
            Internationalbond,
            Internationalstock,
            Moneymarket,
            Nontraditionalequity,
            Other,
            Regionalstock,
            Sectorstock,
            Stablevalue,
            Targetdate,
            Targetrisk,
            Unclassified,
            Usbond,
            Usstock
        }

        public enum FundType
        {
            Core,
            Default,
            Model,
            Subfund
        }

        /// <summary>
        /// Unknown is the mapping fallback; Norating is a value the response itself can carry.
        /// </summary>
        public enum MorningstarRating
        {
            Onestar,
            Twostar,
            Threestar,
            Fourstar,
            Fivestar,
            Norating,
            Unknown
        }

        public enum FundPerformanceClass
        {
            Standard,
            Moneymarket,
            Stableprice
        }

        public enum PerformanceTimeFrame
        {
            Month,
            Quarter
        }

        public enum PerformanceType
        {
            Nav,
            Market,
            Companystock
        }
    }
}
