/*
 * Fund-details row for a company stock's price, high and low values, and as-of date. Titles are
 * plain text while values are styleable; the accessibility label reads all three values' plain
 * strings, so each must be set first.
 */
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class CompanyStockPriceRow : IFundDetailsListItem, IListDataSourceItem
    {
        public string PriceTitle;
        public StyleableString Price;
        public string HighTitle;
        public StyleableString HighValue;
        public string LowTitle;
        public StyleableString LowValue;
        public string AsOfDate;

        public string AccessibilityLabel => string.Format(AccessibilityStrings.InvestmentDetail_CompanyStock_Price, Price.String, HighValue.String, LowValue.String, AsOfDate);
        public ItemType Type => ItemType.CompanyStockPriceRow;
    }
}
