/*
 * Fund-details row holding a list of disclaimer texts.
 */
using Shared.Resources.Localization;
using Shared.Source.Util;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class DisclaimersRow : IFundDetailsListItem, IListDataSourceItem
    {
        public List<string> Disclaimers;

        public ItemType Type => ItemType.DisclaimersRow;
        /// <summary>
        /// Disclaimers are joined with a period and no space, e.g. ["A", "B"] becomes "A.B", before
        /// being inserted into the localized format.
        /// </summary>
        public string AccessibilityLabel => string.Format(AccessibilityStrings.InvestmentDetail_Disclaimers, string.Join(".", Disclaimers));
    }
}
