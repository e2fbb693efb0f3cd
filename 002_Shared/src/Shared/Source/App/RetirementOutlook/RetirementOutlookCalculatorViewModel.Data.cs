/*
 * Each method starts one repository request and routes the result into a subject. Dashboard,
 * savings-rate and outlook results are first parsed into the view model's state and then
 * published, and every error goes to the shared _errorSubject. The dashboard result is narrowed to
 * the plan whose id the repository reports as selected.
 */
using System;
using System.Reactive.Linq;
using Shared.Source.Api.Veldania;
using Shared.Source.GraphQL.AppModels;

namespace Shared.Source.App.RetirementOutlook
{
    public partial class RetirementOutlookCalculatorViewModel
    {
        private void GetDashboardData()
        {
            _veldaniaRepository.GetDashboardDataObservable()
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .Subscribe(plan =>
                {
                    // Parsing comes before OnNext, so the view model's state already holds this
                    // plan when _dashboardData subscribers run.
                    ParseDashboardData(plan);
                    _dashboardData.OnNext(plan);
                }, _errorSubject.OnNext);
        }

        private void GetSavingsRatesData()
        {
            _veldaniaRepository.GetSavingsRatesObservable()
                .Subscribe(plan =>
                {
                    ParseSavingsRateData(plan);
                    _savingsRateData.OnNext(plan);
                }, _errorSubject.OnNext);
        }

        private void GetOutlookData()
        {
            _veldaniaRepository.GetRetirementOutlookFullDataObservable()
                .Finally(() => _showLoadingIndicatorEvent.OnNext(false))
                .Subscribe(plan =>
                {
                    ParseOutlookData(plan);
                    _outlookData.OnNext(plan);
                }, _errorSubject.OnNext);
        }

        private void MakeCalculationCall(RetirementOutlookOverrides overrides)
        {
            // The in-progress flag is set true before the request and reset to false through
            // Finally, on completion or error alike.
            _calcCallInProgress.OnNext(true);
            _veldaniaRepository.GetRetirementOutlookCalculationObservable(overrides)
                .Finally(() => _calcCallInProgress.OnNext(false))
                .Subscribe(_calculationData.OnNext, _errorSubject.OnNext);
        }

        private void RefreshOutlookData()
        {
            // Only invalidates the card and full outlook data; this method starts no new request.
            _veldaniaRepository.InvalidateRetirementOutlookCardData();
            _veldaniaRepository.InvalidateRetirementOutlookFullData();
        }
    }
}
