/*
 * Asset allocation list items, typed as top category, subcategory, asset or asset disclaimer rows.
 */
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.List
{
  public enum ItemType
  {
    TopCategory,
    SubCategory,
    Asset,
    AssetDisclaimer
  }

  public interface IAssetListItem : IListDataSourceItem
  {
      ItemType Type { get; }
  }
}
