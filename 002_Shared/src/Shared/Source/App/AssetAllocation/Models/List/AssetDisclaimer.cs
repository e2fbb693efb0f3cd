/*
 * Disclaimer item for the asset list, holding display text and separate accessibility text.
 */
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.List
{
    public class AssetDisclaimer : IAssetListItem, IListDataSourceItem
    {
        public string DisclaimerText;
        public string DisclaimerAssessibilityString;

        public ItemType Type => ItemType.AssetDisclaimer;
    }
}
