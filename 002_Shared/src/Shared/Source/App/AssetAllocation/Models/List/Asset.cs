/*
 * One investment in the asset list: name, balance text, accessibility text, chevron flag and press
 * action.
 */
using Shared.Resources.Localization;
using Shared.Source.Util;
using System;

namespace Shared.Source.App.AssetAllocation.List
{
    public class Asset : IAssetListItem, IListDataSourceItem, IInvestment
    {
        public string Name;
        public string Balance;
        public string AccessibilityLabel;
        public bool ShowChevron;
        public Action OnItemPressed;
        public ItemType Type => ItemType.Asset;

        public string GetAutomationIdentifier()
        {
            // Spaces become underscores and the text is lowercased, e.g. "Bond Fund" gives
            // "bond_fund"; Name must not be null.
            return string.Format(AutomationIdentifiers.Asset_Investment, Name.Replace(" ", "_").ToLower());
        }
    }
}
