/*
 * Header data naming a fund's top and sub category; the display text joins them with a spaced
 * vertical bar, e.g. "Stocks" and "Large Cap" give "Stocks | Large Cap".
 */
using Shared.Resources.Localization;
using Shared.Source.App.AssetAllocation.List;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class CategoriesRow
    {
        public string Categories => TopCategoryName + " | " + SubCategoryName;

        public string AccessibilityLabel => string.Format(AccessibilityStrings.InvestmentDetail_CategoryHeader, TopCategoryName, SubCategoryName);

        public AssetTopCategory.Color Color; 
        public string TopCategoryName;
        public string SubCategoryName;

    }
}
