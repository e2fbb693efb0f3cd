/*
 * Builds a fixed sample fund for the fund-details screens. It produces a header, a list of detail
 * rows and a two-slice ring chart. The shared static flag isOwned selects the owned variant, with
 * a filled ownership row, or the available variant. Each Get method reads the flag when it is
 * called and returns new objects, so cycling does not change datasets that were already built.
 */
using System;
using System.Collections.Generic;
using Shared.Source.App.AssetAllocation.FundDetails;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.Util;
using TopCategoryType = Shared.Source.GraphQL.AppModels.AssetAllocationsModel.AssetTopCategory;

namespace Shared.Source.App.AssetAllocation
{
    // Sample fund shown by the fund details and model makeup screens when their dummy data is switched on
    // (the debug menu cycles between the owned and the available sample).
    public static class FundDetailsDummyData
    {
        /// <summary>
        /// Public and static, so it is process-wide and any caller can set it; it starts false,
        /// which means "Available".
        /// </summary>
        public static bool isOwned;

        public class HeaderDataset
        {
            public FundName FundNameHeader;
            public string Ticker;
            public OwnershipRow OwnershipRow;
            public CategoriesRow CategoriesRow;
        }

        /// <summary>
        /// Label for the current selection, shown by the debug menu entry that cycles it.
        /// </summary>
        public static string GetSelectedOptionString() => isOwned ? "Owned" : "Available";

        public static void CycleDummyData() => isOwned = !isOwned;

        public static ListDataSource<AssetTopCategory> GetChartData()
        {
            // Stock 60% and bond 40%, which together make the full 100 of the chart.
            var chartData = new ListDataSource<AssetTopCategory>();
            chartData.SetData(new List<AssetTopCategory>
            {
                ChartCategory(TopCategoryType.Stock, 0.6m),
                ChartCategory(TopCategoryType.Bond, 0.4m)
            });
            return chartData;
        }

        /// <summary>
        /// The available variant hides the ownership row instead of filling it with empty values.
        /// </summary>
        public static HeaderDataset GetSelectedHeaderDataset() => new HeaderDataset
        {
            FundNameHeader = new FundName(null)
            {
                Name = "Sample Balanced Model",
                OwnershipType = isOwned ? FundName.FundOwnershipType.Owned : FundName.FundOwnershipType.Available
            },
            Ticker = "SMPLX",
            OwnershipRow = isOwned
                ? new OwnershipRow {Balance = "$1,000.00", BalanceDate = "01/01/2020", PercentPortfolio = "10.00%"}
                : new OwnershipRow {ShowOwnershipRow = false},
            CategoriesRow = new CategoriesRow
            {
                TopCategoryName = MapMethods.MapApiDataToTopCategoryLongName(TopCategoryType.Balanced),
                SubCategoryName = "",
                Color = AssetTopCategory.Color.Sky
            }
        };

        /// <summary>
        /// The two callbacks are wired into the rows: the Morningstar row press and the
        /// model-makeup action on the ring chart.
        /// </summary>
        public static IEnumerable<IFundDetailsListItem> GetSelectedListDataset(Action onModelMakeupPressed, Action onMorningStarPressed) =>
            new List<IFundDetailsListItem>
            {
                new MorningStarRow {Rating = 4, OnItemPressed = onMorningStarPressed},
                new FundDescription {Description = "A sample model fund.", ShouldShowButton = false},
                new ModelRingChart(onModelMakeupPressed) {AssetTopCategories = GetChartData()}
            };

        /// <summary>
        /// Worked example: 0.6m gives ChartData 60 and PercentValue "60%", because P0 multiplies by
        /// 100 with no decimals (the exact form depends on the current culture).
        /// </summary>
        private static AssetTopCategory ChartCategory(TopCategoryType category, decimal percentage) => new AssetTopCategory
        {
            TopCategoryType = category,
            ChartData = percentage * 100,
            PercentValue = percentage.ToString("P0"),
            CategoryColor = MapMethods.MapApiDataToTopCategoryColor(category),
            LongName = MapMethods.MapApiDataToTopCategoryLongName(category),
            ShortName = MapMethods.MapApiDataToTopCategoryShortName(category)
        };
    }
}
