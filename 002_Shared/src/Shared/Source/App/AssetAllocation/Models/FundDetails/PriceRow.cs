/*
 * Fund-details price row: a localized title, a styleable price and an optional date.
 */
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class PriceRow : IFundDetailsListItem, IListDataSourceItem
    {
        public ItemType Type => ItemType.PriceRow;

        /// <summary>
        ///     Localization for the price title
        /// </summary>
        public string Title => LocalizedStrings.FundDetails_Price;

        /// <summary>
        /// With no date both the as-of label and the accessibility label are empty, so an undated
        /// price is not announced.
        /// </summary>
        public string AsOfDateLabel => string.IsNullOrEmpty(Date) ? string.Empty : string.Format(LocalizedStrings.FundDetails_AsOfDate, Date);

        public string Date;
        public StyleableString Price;

        public string AccessiblityLabel => string.IsNullOrEmpty(Date) ? string.Empty : string.Format(AccessibilityStrings.InvestmentDetail_Price, Date, Price.String);
    }
}
