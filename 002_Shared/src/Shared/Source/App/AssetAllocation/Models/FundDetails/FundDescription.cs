/*
 * Fund-details row carrying the description text, flags for the expand button and separator, and
 * the localized texts for the button's expanded and collapsed states. The accessibility label is
 * stored, not derived.
 */
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class FundDescription : IFundDetailsListItem, IListDataSourceItem
    {
        public string Description;

        public bool ShouldShowButton;
        public bool ShouldShowSeparator;

        public string ExpandedButtonText => LocalizedStrings.FundDetails_Description_Less;
        public string CollapsedButtonText => LocalizedStrings.FundDetails_Description_Show;
        public string AccessibilityLabel;

        public void OnSeeMorePressed() { }

        public ItemType Type => ItemType.FundDescription;
    }
}
