/*
 * Model makeup list items, typed as top category, subcategory, investment, ring chart or error
 * rows.
 */
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.ModelMakeup
{
  public enum ItemType
  {
    TopCategory,
    SubCategory,
    Investment,
    RingChart,
    Error,
  }

  public interface IModelMakeupListItem : IListDataSourceItem
  {
      ItemType Type { get; }
  }
}
