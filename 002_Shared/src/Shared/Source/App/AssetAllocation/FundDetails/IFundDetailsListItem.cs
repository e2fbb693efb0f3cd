/*
 * Fund-details list items, each exposing one ItemType that names its row kind, ranging from
 * benchmark and price rows to disclaimers and an ErrorRow. This ItemType is a separate enum from
 * the others of the same name.
 */
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
  public enum ItemType
  {
    BenchmarkRow,
    CompanyStockPriceRow,
    DisclaimersRow,
    ExpenseRatioRow,
    FundDescription,
    LinksRow,
    ModelRebalanceRow,
    ModelRingChart,
    MorningStarRow,
    PerformanceData,
    PriceRow,
    SharesRow,
    ErrorRow
  }

  public interface IFundDetailsListItem : IListDataSourceItem
  {
      ItemType Type { get; }
  }
}
