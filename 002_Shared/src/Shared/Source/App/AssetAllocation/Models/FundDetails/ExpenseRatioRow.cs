/*
 * Fund-details row for the expense ratio, with a localized title and an info button whose press is
 * forwarded to the callback given at construction.
 */
using System;
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class ExpenseRatioRow : IFundDetailsListItem, IListDataSourceItem
    {
        private readonly Action _onInfoButtonPressed;

        public StyleableString Value;

        public ItemType Type => ItemType.ExpenseRatioRow;

        public ExpenseRatioRow(Action onButtonPressed)
        {
            _onInfoButtonPressed = onButtonPressed;
        }

        /// <summary>
        ///     Localization for the expense ratio title
        /// </summary>
        public string Title => LocalizedStrings.FundDetails_ExpenseRatio;

        /// <summary>
        /// When the displayed value equals the localized not-available text, the label uses the
        /// accessibility version of not-available instead of reading the visual string.
        /// </summary>
        public string AccessibilityLabel => string.Format(AccessibilityStrings.InvestmentDetail_ExpenseRatio, Value.String == LocalizedStrings.NotAvailable ? AccessibilityStrings.NotAvailable : Value.String);

        public void OnInfoButtonPressed()
        {
            // Null-conditional call, so a row built with a null callback ignores presses.
            _onInfoButtonPressed?.Invoke();
        }
    }
}
