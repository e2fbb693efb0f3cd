using Shared.Source.Util;
using Shared.Source.Util.Localization;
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

		public BalanceListItemViewData(ItemStyle style, string leftAmount, string rightAmount, string leftAmountSubtitle,
            string rightAmountSubtitle, string leftAccessibilityString, string rightAccessibilityString)
		{
			LeftAmount = leftAmount;
			LeftAmountSubtitle = leftAmountSubtitle;
		    LeftAccessibilityString = leftAccessibilityString;
			RightAmount = rightAmount;
			RightAmountSubtitle = rightAmountSubtitle;
            RightAccessibilityString = rightAccessibilityString;
			Style = style;
		}
	}
}
