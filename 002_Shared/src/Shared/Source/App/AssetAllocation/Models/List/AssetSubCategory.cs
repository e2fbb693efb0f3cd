/*
 * Subcategory heading in the asset list: a name and its accessibility label, tagged as a
 * subcategory.
 */
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.List
{
    public class AssetSubCategory : IAssetListItem, IListDataSourceItem, ISubCategory
    {
        public string CategoryName;
        public string AccessibilityLabel;
        public ItemType Type => ItemType.SubCategory;
    }
}
