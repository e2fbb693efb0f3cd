/*
 * Loads dashboard data and narrows it with SelectPlan to the plan id the repository reports as
 * selected when this runs. Each result is pushed into _dashboardData.
 */
using Shared.Source.Api.Veldania;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.AssetAllocation
{
    public partial class AssetAllocationViewModel
    {
        private void GetDashboardData()
        {
            _veldaniaRepository.GetDashboardDataObservable()
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SafeSubscribe(_dashboardData.OnNext);
        }
    }
}
