/*
 * Requests the dashboard data, passes its plans through SelectFirstPlanAndSort, and pushes the
 * result into _dashboardData or any error into _error.
 */
using System;
using System.Reactive.Linq;
using Shared.Source.Api.Veldania;

namespace Shared.Source.App.PlanPicker
{
    public partial class PlanPickerViewModel
    {
        private void GetDashboardData()
        {
            _veldaniaRepository.GetDashboardDataObservable()
                .Select(data => SelectFirstPlanAndSort(data.Plans))
                .Subscribe(_dashboardData.OnNext, _error.OnNext);
        }
    }
}
