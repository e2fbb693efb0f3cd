/*
 * List items, each tagged with one of three row kinds: top category, subcategory or investment.
 */
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.AllFundsList
{
  public enum ItemType
  {
    TopCategory,
    SubCategory,
    Investment,
  }

  public interface IAllFundsListItem : IListDataSourceItem
  {
      ItemType Type { get; }
  }
}
