/*
 * Raises the loading event, loads savings rates and maps the plan to page data with the analytics
 * controller. Finally clears the loading event on success or error. Errors become alert data whose
 * OK actions call the connection-error or unexpected-error handler.
 */
using System;
using System.Reactive.Linq;
using Shared.Source.App.Shared;

namespace Shared.Source.App.SavingsRate
{
    public partial class SavingsRateDetailsViewModel
    {
        private void GetPageData()
        {
            _loadingEvent.OnNext(true);
            _veldaniaRepository.GetSavingsRatesObservable()
                .Select(plan => MapPagesFromPlan(plan, _analyticsController))
                .Finally(() => _loadingEvent.OnNext(false))
                .Subscribe(_pageData.OnNext,
                    err => _validationError.OnNext(err.MapExceptionToErrorAlertViewData(HandleConnectionErrorOkPressed, HandleUnexpectedErrorOkPressed)));
        }
    }
}
