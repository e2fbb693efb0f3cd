/*
 * Holds one fund row of the all-funds list as plain public fields: display-ready text for the
 * expense ratio and each return period, a numeric rating, and flags telling the view which marker
 * to draw.
 */
using System.Reactive.Subjects;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.AllFundsList
{
    public class Investment : IAllFundsListItem, IListDataSourceItem, IInvestment
    {
        public string Name;
        public string ExpenseRatio;
        public int Rating;
        public string ReturnYtd;
        public string Return1Year;
        public string Return3Year;
        public string Return5Year;
        public string Return10Year;
        public string SinceInception;
        public bool ShouldShowChevron;
        public bool ShouldShowGreenCheck;
        public bool ShouldShowRedX;
        public ItemType Type => ItemType.Investment;

        public void OnItemPressed()
        {
        }
    }
}
