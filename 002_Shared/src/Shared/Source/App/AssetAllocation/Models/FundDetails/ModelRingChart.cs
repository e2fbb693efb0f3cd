/*
 * Fund-details ring chart for a model: a list source of top categories, a key title and a
 * see-investments button. Whether the button appears is read from a development feature flag each
 * time the property is accessed, and presses go to the callback given at construction.
 */
using System;
using Shared.Resources.Localization;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.Util;
using Shared.Source.Util.DevelopmentFeatureFlags;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class ModelRingChart : IFundDetailsListItem, IListDataSourceItem, IRingChart
    {
        public ListDataSource<AssetTopCategory> AssetTopCategories;
        public string ChartKeyTitle;
        public string SeeInvestmentsButtonText;
        public string SeeInvestmentsButtonAccessibilityLabel => AccessibilityStrings.ModelDetail_SeeInvestmentsButton;
        private Action _onButtonPressed;

        public bool ShouldDisplayInvestmentsButton => DevelopmentFeatureFlags.IsEnabled(FeatureFlag.FundDetailsModelMakeupButton);

        public void OnSeeInvestmentsPressed()
        {
            // Does nothing if the callback given at construction was null.
            _onButtonPressed?.Invoke();
        }

        public ModelRingChart(Action onButtonPressed)
        {
            _onButtonPressed = onButtonPressed;
        }

        public ItemType Type => ItemType.ModelRingChart;
        public string ChartKeyTitleAutomationId => AutomationIdentifiers.ModelDetail_Chart_Title;
    }
}
