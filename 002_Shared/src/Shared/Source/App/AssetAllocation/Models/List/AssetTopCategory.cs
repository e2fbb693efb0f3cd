/*
 * Top-category entry in the asset list and its chart: colour, numeric chart value, percent text,
 * long and short names, and an optional category type. Pressing it passes that type to the
 * handler, which can be set but not read from outside; the same type, when present, maps to a
 * popover anchor, otherwise the anchor is null.
 */
using Shared.Resources.Localization;
using Shared.Source.App.Shared;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util;
using System;

namespace Shared.Source.App.AssetAllocation.List
{
    public class AssetTopCategory : IAssetListItem, IListDataSourceItem, ITopCategory
    {
        public Color CategoryColor;
        public decimal ChartData;
        public string PercentValue;
        public string LongName;
        public string ShortName;
        public global::Shared.Source.GraphQL.AppModels.AssetAllocationsModel.AssetTopCategory? TopCategoryType;
        public string CategorySectionHeaderAssessiblityLabel;
        public string CategoryBreakdownIntroAccessibilityLabel;
        public ItemType Type => ItemType.TopCategory;
        public Action<global::Shared.Source.GraphQL.AppModels.AssetAllocationsModel.AssetTopCategory?> HandleTopCategoryPressed { private get; set; }
        public PopoverAttachTo? PopoverAttachPoint => TopCategoryType?.ToPopoverAttachPoint();

        public void OnPressed() => HandleTopCategoryPressed?.Invoke(TopCategoryType);

        public string CategoryChartKeyAssessibilityLabel => string.Format(AccessibilityStrings.AssetAllocation_AssetMixCategoryKey, PercentValue, LongName);

        public string GetListAutomationIdentifier()
        {
            // Both automation identifiers normalise a name the same way, spaces to underscores
            // then lowercase; the list uses LongName and the chart key ShortName, and each must be
            // non-null.
            return string.Format(AutomationIdentifiers.Asset_Top_Category, LongName.Replace(" ", "_").ToLower());
        }

        public string GetChartKeyAutomationIdentifier()
        {
            return string.Format(AutomationIdentifiers.Asset_Chart_Category, ShortName.Replace(" ", "_").ToLower());
        }

        public enum Color
        {
            Sky,
            Noble,
            Iris,
            Coral,
            Berry
        }
    }
}
