/*
 * Fund-details row for a model's last and next rebalance dates; titles come from localized strings
 * while the dates and accessibility label are plain fields set by the creator.
 */
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class ModelRebalanceRow : IFundDetailsListItem, IListDataSourceItem
    {
        public string LastRebalanceTitle => LocalizedStrings.ModelDetails_Last_Rebalance;
        public string LastRebalanceDate;
        public string NextRebalanceTitle => LocalizedStrings.ModelDetails_Next_Rebalance;
        public string NextRebalanceDate;
        public string AccessiblityLabel;

        public ItemType Type => ItemType.ModelRebalanceRow;
    }
}
