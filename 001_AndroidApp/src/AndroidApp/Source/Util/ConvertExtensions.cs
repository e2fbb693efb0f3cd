using AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList;
using Shared.Source.App.AssetAllocation;

namespace AndroidApp.Source.Util
{
    public static class ConvertExtensions
    {
        public static InvestmentsListAdapter.ListState ConvertTo(CurrentInvestmentsViewModel.ErrorState state)
        {
            return state switch
            {
                CurrentInvestmentsViewModel.ErrorState.Error => InvestmentsListAdapter.ListState.Error,
                CurrentInvestmentsViewModel.ErrorState.None => InvestmentsListAdapter.ListState.Default,
                CurrentInvestmentsViewModel.ErrorState.NoInvestments => InvestmentsListAdapter.ListState.Empty,
                _ => InvestmentsListAdapter.ListState.Default,
            };
        }
    }
}
