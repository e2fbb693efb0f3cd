/*
 * Fund-details row for an optional Morningstar rating plus an assignable press action.
 */
using System;
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class MorningStarRow : IFundDetailsListItem, IListDataSourceItem
    {
        public int? Rating;
        public Action OnItemPressed;
        public string AccessibilityLabel => GetAccessibliityLabel(this);

        public ItemType Type => ItemType.MorningStarRow;

        private static string GetAccessibliityLabel(MorningStarRow model)
        {
            // A null rating picks the does-not-exist text; otherwise the number is formatted in,
            // e.g. a rating of 4 fills the exists text with 4.
            return model.Rating == null ? AccessibilityStrings.InvestmentDetail_MorningstarRatingDoesNotExist : string.Format(AccessibilityStrings.InvestmentDetail_MorningstarRatingExists, model.Rating);
        }
    }
}
