/*
 * Shows the loading indicator, then starts two independent requests: the dashboard plan for the
 * selected plan id and the retirement outlook card data. Errors from either request go to
 * HandleRetirementOutlookCardError.
 */
using System;
using Shared.Source.Api.Veldania;

namespace Shared.Source.App.RetirementOutlook
{
    public partial class SalaryGateViewModel
    {
        private void GetRepositoryData()
        {
            _showLoadingIndicatorEvent.OnNext(true);
            _veldaniaRepository.GetDashboardDataObservable()
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .Subscribe(_dashboardData.OnNext, HandleRetirementOutlookCardError);
            _veldaniaRepository.GetRetirementOutlookCardDataObservable()
                .Subscribe(HandleRetirementOutlookCardData, HandleRetirementOutlookCardError);
        }
    }
}
