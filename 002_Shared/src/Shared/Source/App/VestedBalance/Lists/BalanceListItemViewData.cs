/*
 * Immutable view data for one row of a balance list, with two columns that each carry an amount, a
 * subtitle and an optional accessibility string, plus one of three display styles.
 */
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using JetBrains.Annotations;

namespace Shared.Source.App.VestedBalance
{
	public class BalanceListItemViewData : ListItemViewData, IListDataSourceItem
	{
		public enum ItemStyle
		{
			Regular,
			Red,
            Bold
		}

		public string LeftAmount { get; }
		public string LeftAmountSubtitle { get; }
        [CanBeNull] public string LeftAccessibilityString { get; }
		public string RightAmount { get; }
		public string RightAmountSubtitle { get; }
        [CanBeNull] public string RightAccessibilityString { get; }
		public ItemStyle Style { get; }

		/// <summary>
		/// Arguments come as both amounts, then both subtitles, which is a different order from how
		/// the properties are paired by column; both accessibility strings default to null.
		/// </summary>
		public BalanceListItemViewData(ItemStyle style, string leftText, string rightText, string leftAltText,
            string rightAltText, string leftColumnA11y = null, string accessibility = null)
		{
			LeftAmount = leftText;
			LeftAmountSubtitle = leftAltText;
		    LeftAccessibilityString = leftColumnA11y;
			RightAmount = rightText;
			RightAmountSubtitle = rightAltText;
            RightAccessibilityString = accessibility;
			Style = style;
		}
	}
}
