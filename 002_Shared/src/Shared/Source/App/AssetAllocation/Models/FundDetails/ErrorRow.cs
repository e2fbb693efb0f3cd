/*
 * Data-free fund-details row whose only content is its error item type.
 */
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class ErrorRow : IFundDetailsListItem, IListDataSourceItem
    {
        public ItemType Type => ItemType.ErrorRow;
    }
}
