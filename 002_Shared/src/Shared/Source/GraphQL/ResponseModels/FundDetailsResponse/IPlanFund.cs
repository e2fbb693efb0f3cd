/*
 * Deserialization target for one fund of the FundDetails query. Its fields come from three sources
 * in the selection set: fields shared by all funds, the PlanFund fragment (Price, PriceDate) and
 * the PlanModelFund fragment (RebalanceDetails and the two target arrays). Past performance,
 * rebalance details and model sub-fund percentages are nested classes defined alongside it.
 */
namespace Shared.Source.GraphQL.ResponseModels.FundDetailsResponse
{
    /// <summary>
    /// A class, not an interface, despite its prefix. It merges plain and model funds into one
    /// shape, so for any fund only one fragment group is filled.
    /// </summary>
    public class IPlanFund
    {
        public string Id { get; set; }
        public AssetTopCategory AssetTopCategory { get; set; }
        public SubAssetCategory SubAssetCategory { get; set; }
        public string Description { get; set; }
        public string[] Disclaimers { get; set; }
        public decimal? ExpenseRatio { get; set; }
        public MorningstarRating MorningstarRating { get; set; }
        public string MorningstarSecondaryBenchmark { get; set; }
        public string FactSheetUrl { get; set; }
        public System.DateTime? InceptionDate { get; set; }
        public string ProspectusUrl { get; set; }
        public FundPerformanceClass FundPerformanceClass { get; set; }
        public string DalviTecFundLinkUrl { get; set; }
        public string Name { get; set; }
        public FundType Type { get; set; }
        public string Ticker { get; set; }
        public PerformanceDetail[] PastPerformance { get; set; }
        /// <summary>
        /// A plain decimal, unlike ExpenseRatio, so it cannot hold null. A model fund, which never
        /// gets a price, still exposes a decimal value here.
        /// </summary>
        public decimal Price { get; set; }
        public System.DateTime? PriceDate { get; set; }
        /// <summary>
        /// Filled only for PlanModelFund; for a plain fund the selection never includes it, so it
        /// stays unset.
        /// </summary>
        public RebalanceDetails RebalanceDetails { get; set; }
        public PercentageByTopCategory[] TargetSubFundComposition { get; set; }
        public ModelSubFundPercentage[] TargetSubFundsInvestmentPercentages { get; set; }
    }

    public class PerformanceDetail
    {
        public System.DateTime? AsOfDate { get; set; }
        public decimal? FiveYearsPercentage { get; set; }
        public decimal? OneMonthPercentage { get; set; }
        public decimal? OneYearPercentage { get; set; }
        public System.DateTime? SevenDayYieldAsOfDate { get; set; }
        public decimal? SevenDayYieldPercentage { get; set; }
        public decimal? SinceInceptionPercentage { get; set; }
        public decimal? TenYearsPercentage { get; set; }
        public decimal? ThreeMonthsPercentage { get; set; }
        public decimal? ThreeYearsPercentage { get; set; }
        public PerformanceTimeFrame TimeFrame { get; set; }
        public PerformanceType Type { get; set; }
        public decimal? YearToDatePercentage { get; set; }
    }

    public class RebalanceDetails
    {
        /// <summary>
        /// Both dates are non-nullable, unlike the nullable dates elsewhere in this file, so a
        /// value is always present once RebalanceDetails exists.
        /// </summary>
        public System.DateTime LastRebalanceDate { get; set; }
        public System.DateTime NextRebalanceDate { get; set; }
        public ModelRebalanceFrequency RebalanceFrequency { get; set; }
    }

    public class PercentageByTopCategory
    {
        public AssetTopCategory TopCategory { get; set; }
        public decimal Percentage { get; set; }
    }

    public class ModelSubFundPercentage
    {
        public AssetTopCategory AssetTopCategory { get; set; }
        public decimal? ExpenseRatio { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public SubAssetCategory SubAssetCategory { get; set; }
        /// <summary>
        /// Non-nullable, while ExpenseRatio on the same sub-fund may be null.
        /// </summary>
        public decimal TargetPercentage { get; set; }
        public FundType Type { get; set; }
    }

    public class Error
    {
        public string Message { get; set; }
    }
}
