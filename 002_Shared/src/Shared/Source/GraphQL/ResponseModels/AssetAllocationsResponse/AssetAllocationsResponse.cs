/*
 * Deserialization target for the AssetAllocations query. Each plan's CurrentInvestments nests top
 * categories, then sub-categories, then FundBalance items, mirroring the selection set, and Errors
 * carries any GraphQL error messages.
 */
namespace Shared.Source.GraphQL.ResponseModels.AssetAllocationsResponse
{
    public class AssetAllocationsResponse
    {
        public Data Data { get; set; }
        public Error[] Errors { get; set; }
    }

    public class Data
    {
        public EmployeeConnection Plans { get; set; }
    }

    public class EmployeeConnection
    {
        public Employee[] Nodes { get; set; }
    }

    public class Employee
    {
        public long IId { get; set; }
        public CurrentInvestments CurrentInvestments { get; set; }
    }

    public class CurrentInvestments
    {
        public TopCategoryBalance[] InvestmentsByTopCategory { get; set; }
    }

    public class TopCategoryBalance
    {
        public AssetTopCategory TopCategory { get; set; }
        /// <summary>
        /// Non-nullable, unlike the fund-level Percentage, so this value is always set on
        /// deserialized categories.
        /// </summary>
        public decimal BalancePercentage { get; set; }
        public SubCategoryInvestment[] InvestmentsBySubCategory { get; set; }
    }

    public class SubCategoryInvestment
    {
        public SubAssetCategory SubCategory { get; set; }
        public FundBalance[] FundBalances { get; set; }
    }

    public class FundBalance
    {
        public decimal? Balance { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public decimal? Shares { get; set; }
        public decimal? Percentage { get; set; }
        public System.DateTime? PriceDate { get; set; }
        public FundType Type { get; set; }
        /// <summary>
        /// Reuses FundBalance for sub-funds. The query selects only one sub-fund level, so this
        /// array on a sub-fund stays unset.
        /// </summary>
        public FundBalance[] SubFundBalances { get; set; }
    }

    public class Error
    {
        public string Message { get; set; }
    }
}
