/*
 * Immutable view data for one row of an investments list: a required fund name, an optional
 * balance string and a callback to run when the row is pressed, all set once in the constructor.
 */
using System;
using JetBrains.Annotations;
using Shared.Source.Util;

namespace Shared.Source.App.VestedBalance
{
    public class InvestmentsListItemViewData : ListItemViewData, IListDataSourceItem
    {
        [NotNull]
        public string FundName { get; }

        [CanBeNull]
	    public string FundBalance { get; }
        public Action OnItemPressed { get; }

        public InvestmentsListItemViewData(
            [NotNull] string name,
            [CanBeNull] string balance,
            Action onItemPressed)
        {
            FundName = name;
            FundBalance = balance;
            OnItemPressed = onItemPressed;
        }
    }
}
