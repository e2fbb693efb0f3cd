/*
 * Plain subcategory heading in the all-funds list: a name plus the top category's colour, always
 * tagged as a subcategory item.
 */
using Shared.Resources.Localization;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.AllFundsList
{
    public class SubCategory : IAllFundsListItem, IListDataSourceItem, ISubCategory
    {
        public AssetTopCategory.Color CategoryColor;
        public string Name;
        public ItemType Type => ItemType.SubCategory;
    }
}
