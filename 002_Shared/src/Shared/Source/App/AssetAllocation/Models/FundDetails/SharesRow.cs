/*
 * Fund-details row for a share count, kept as display text, with a localized title and an
 * accessibility label that formats the count in.
 */
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class SharesRow : IFundDetailsListItem, IListDataSourceItem
    {
        /// <summary>
        ///     Localization for the shares title
        /// </summary>
        public string Title => LocalizedStrings.FundDetails_Shares;

        public ItemType Type => ItemType.SharesRow;

        public string AccessiblityLabel => string.Format(AccessibilityStrings.InvestmentDetail_Shares, SharesCount);

        public string SharesCount;
    }
}
