/*
 * Starts two independent repository requests. One gets dashboard data, whose plans go through
 * FilterAndSort. The other gets profile data. Each result goes to its own subject, while errors
 * from both requests share _dataError.
 */
using System;
using System.Reactive.Linq;
using Shared.Source.Api.Veldania;

namespace Shared.Source.App.Profile
{
    public partial class ProfileViewModel
    {
        private void GetDashboardData()
        {
            _veldaniaRepository.GetDashboardDataObservable()
                .Select(data => data.Plans.FilterAndSort())
                .Subscribe(_dashboardData.OnNext, _dataError.OnNext);
        }

        private void GetEmployeeSubjectData()
        {
            _veldaniaRepository.GetProfileDataObservable()
                .Subscribe(_employeeSubject.OnNext, _dataError.OnNext);
        }
    }
}
