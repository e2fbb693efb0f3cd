/*
 * Translates the view model's error state into the list adapter's display state. A network error
 * shows the error list, the zero state shows the empty list, and no error or any unlisted value
 * shows the default list.
 */
using AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList;
using Shared.Source.App.AssetAllocation;

namespace AndroidApp.Source.Util
{
    public static class ConvertExtensions
    {
        public static InvestmentsListAdapter.ListState ConvertTo(this CurrentInvestmentsViewModel.ErrorState state)
        {
            return state switch
            {
                CurrentInvestmentsViewModel.ErrorState.NetworkError => InvestmentsListAdapter.ListState.Error,
                CurrentInvestmentsViewModel.ErrorState.NoError => InvestmentsListAdapter.ListState.Default,
                CurrentInvestmentsViewModel.ErrorState.ZeroState => InvestmentsListAdapter.ListState.Empty,
                _ => InvestmentsListAdapter.ListState.Default,
            };
        }
    }
}
