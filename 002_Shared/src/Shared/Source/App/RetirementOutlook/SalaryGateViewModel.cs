/*
 * Gates the retirement-outlook calculator on a saved salary: card data that has a salary navigates
 * to the calculator, otherwise salary entry is shown. Submitting a salary pairs it with a balance
 * from the dashboard plan, saves both as outlook overrides, invalidates the cached card data and
 * loads again, so a successful save ends in the same salary check. A highlight flag tracks whether
 * salary editing is active. Errors surface as OK-only alerts.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using Shared.Source.Analytics;
using Shared.Source.GraphQL;
using Shared.Source.GraphQL.AppModels;
using Shared.Resources.Localization;
using Shared.Source.Api;
using Shared.Source.Api.Veldania;
using Shared.Source.Api.Support;
using Shared.Source.App.Base;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.RetirementOutlook
{
    public partial class SalaryGateViewModel : NavigationViewModel, IViewModel
    {
        public static string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        public static string PageTitle => RetirementOutlookCalculatorViewModel.PageTitle;
        public static string KeyboardSubmitButtonTitle => LocalizedStrings.Submit;
        
        public readonly IObservable<IBrand> PartnerBrand;
        public IObservable<bool> ShowLoadingIndicatorEvent => _showLoadingIndicatorEvent;
        public IObservable<bool> ShowSalaryEntryEvent => _showSalaryEntryEvent;
        public IObservable<AlertViewData> Error => _error;
        public IObservable<bool> TriggerHighlightEvent => _triggerHighlightEvent;

        /// <summary>
        /// Behavior subject, so the view gets the current loading state on subscribe; it is cleared
        /// once card data or a card error arrives.
        /// </summary>
        private readonly BehaviorSubject<bool> _showLoadingIndicatorEvent = new BehaviorSubject<bool>(false);
        private readonly string _tag = typeof(SalaryGateViewModel).FullName;
        private readonly ILogger _logger;
        private readonly IAnalyticsController _analyticsController;
        private readonly IVeldaniaRepository _veldaniaRepository;
        /// <summary>
        /// Replays the last dashboard plan to late subscribers; the brand and the balance are both
        /// derived from it.
        /// </summary>
        private readonly ReplaySubject<DashboardModel.Plan> _dashboardData = new ReplaySubject<DashboardModel.Plan>(1);
        private readonly ReplaySubject<decimal> _currentBalance;
        private readonly Subject<bool> _showSalaryEntryEvent = new Subject<bool>();
        private readonly Subject<AlertViewData> _error = new Subject<AlertViewData>();
        /// <summary>
        /// True while salary entry is being edited; starts false and is reset on cancel and after a
        /// successful save.
        /// </summary>
        private readonly BehaviorSubject<bool> _triggerHighlightEvent = new BehaviorSubject<bool>(false);

        public SalaryGateViewModel(ILogger logger, IAnalyticsController analyticsController,
            IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper) : base(analyticsController)
        {
            _logger = logger;
            _analyticsController = analyticsController;
            _veldaniaRepository = veldaniaRepository;

            PartnerBrand = _dashboardData.SelectBrand().MapBrand(brandingHelper);
            _currentBalance = _dashboardData.SelectBalance().Select(it => it.Amount).AsReplaySubject(1);
        }

        public void SetUp(ISetupData setupData = null)
        {
            _logger.Debug(_tag, "did set up");
        }

        /// <summary>
        /// Each appearance reloads the repository data, so returning to this screen repeats the
        /// salary check.
        /// </summary>
        public void ViewDidShow()
        {
            _logger.Debug(_tag, "did show");
            GetRepositoryData();
        }

        public void TearDown()
        {
            _logger.Debug(_tag, "did tear down");
        }

        /// <summary>
        /// Take(1) uses a single balance from the balance stream, and the override carries only
        /// that balance and the salary; Switch keeps only the latest save's result.
        /// </summary>
        public void HandleSalarySubmitPressed(decimal amount)
        {
            _currentBalance
                .Take(1)
                .Select(balance => new RetirementOutlookOverrides
                {
                    CurrentBalance = balance,
                    Salary = amount
                })
                .Select(data => _veldaniaRepository.SaveRetirementOutlookData(data))
                .Switch()
                .Subscribe(OnSaveSalarySuccess, OnSaveSalaryError);
        }

        public void HandleSalaryCancelAction()
        {
            _triggerHighlightEvent.OnNext(false);
        }

        public void HandleSalaryEditingStartedAction()
        {
            _triggerHighlightEvent
                .Take(1)
                .SafeSubscribe(isEditing =>
                {
                    if (isEditing)
                    {
                    }
                });
            _triggerHighlightEvent.OnNext(true);
        }

        /// <summary>
        /// Delegates to the calculator's formatter, so both screens format salary input the same
        /// way.
        /// </summary>
        public static string SalaryFormatter(string before, string after) => 
            RetirementOutlookCalculatorViewModel.SalaryFormatter(before, after);

        /// <summary>
        /// Closing logs the close event and then navigates to the dashboard.
        /// </summary>
        public void HandleDismissAction()
        {
            _analyticsController.FireEvent(AnalyticsEvent.RetOutlookClose);
            FireNavEvent(NavigationDestinations.Dashboard);
        }

        private void HandleSalaryErrorOkPressed()
        {

        }

        /// <summary>
        /// Logs the message, records a failed salary submit with its error source, then publishes
        /// an OK-only alert.
        /// </summary>
        private void OnSaveSalaryError(Exception e)
        {
            _logger.Error(_tag, e.Message);
            var statusParam = new EventParameter(EventParameter.Name.RetirementOutlookStatus, EventParameter.Value.Failure);
            _analyticsController.FireEvent(AnalyticsEvent.DashboardRetOutlookSalarySubmit, statusParam, AnalyticsUtil.MapExceptionToErrorSource(e));
            _error.OnNext(new AlertViewData
            {
                Title = LocalizedStrings.Error_Processing_Request_Message,
                PrimaryButtonText = LocalizedStrings.OK,
                PrimaryButtonAction = HandleSalaryErrorOkPressed
            });
        }

        /// <summary>
        /// Clears the highlight and drops the cached card data so the next read is fresh, then
        /// calls GetRepositoryData again, as ViewDidShow does.
        /// </summary>
        private void OnSaveSalarySuccess(Unit unit)
        {
            _triggerHighlightEvent.OnNext(false);
            _veldaniaRepository.InvalidateRetirementOutlookCardData();
            GetRepositoryData();
        }

        /// <summary>
        /// A plan with a salary goes to the calculator; without one, salary entry is shown. The
        /// loader is hidden either way.
        /// </summary>
        private void HandleRetirementOutlookCardData(RetirementOutlookCardModel.Plan plan)
        {
            if (plan.HasSalary)
            {
                FireNavEvent(NavigationDestinations.RetirementOutlookCalculator);
            }
            else
            {
                _showSalaryEntryEvent.OnNext(true);
            }

            _showLoadingIndicatorEvent.OnNext(false);
        }

        /// <summary>
        /// Shows the same processing-request alert as a failed save and hides the loader.
        /// </summary>
        private void HandleRetirementOutlookCardError(Exception err)
        {
            _error.OnNext(new AlertViewData
            {
                Title = LocalizedStrings.Error_Processing_Request_Message,
                PrimaryButtonText = LocalizedStrings.OK,
                PrimaryButtonAction = HandleSalaryErrorOkPressed
            });
            _showLoadingIndicatorEvent.OnNext(false);
        }
    }
}
