/*
 * Drives the retirement-outlook card through separate observables rather than DataUpdated, which
 * emits nothing. The constructor derives every visibility flag and text from one plain subject of
 * plan data, then fetches the plan last. Each plan hides the loader and shows either the salary
 * entry field or the monthly-income field, depending on whether the plan has a salary. A fetch
 * error hides both fields and shows the error message. Submitting a salary takes the current plan
 * balance once, saves it with the salary, and refetches the plan on success or raises an alert on
 * failure. A boolean subject tracks whether salary editing is active, so the editing analytics
 * event fires once per editing session.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.App.RetirementOutlook;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Platform;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.Dashboard.Cards
{
    public class RetirementOutlookItemViewModel : IDashboardItemViewModel
    {
        public static string CardTitle => LocalizedStrings.Retirement_Outlook_Title;
        public static string ErrorCopy => LocalizedStrings.Retirement_Outlook_Card_Error_Copy;
        public static string SalaryAskDescription => LocalizedStrings.Retirement_Outlook_Salary_Ask_Info;
        public static string PerMonthSubTitle => LocalizedStrings.Retirement_Outlook_Per_Month_In_Retirement;
        public static string SalaryEntrySubtitle => LocalizedStrings.Retirement_Outlook_What_Is_Your_Salary;
        public static string KeyboardSubmitButtonTitle => LocalizedStrings.Submit;

        public IObservable<bool> TriggerHighlightEvent => _triggerHighlightEvent;
        public IObservable<Unit> StartEditingEvent => _startEditingEvent;
        public IObservable<AlertViewData> Error => _error;
        /// <summary>
        /// Always empty; the view reads the card's content from the public observables of this
        /// class instead.
        /// </summary>
        public IObservable<IDashboardItemData> DataUpdated => Observable.Empty<IDashboardItemData>();
        public DashboardItemBackgroundStyle Style { get; }

        public readonly IObservable<bool> TitleIsVisible;
        public readonly IObservable<bool> CaretIsVisible;
        public readonly IObservable<bool> SalaryEntryFieldIsVisible;
        public readonly IObservable<bool> ErrorMessageIsVisible;
        public readonly IObservable<bool> LoadingIndicatorIsVisible;
        public readonly IObservable<bool> PerMonthFieldIsVisible;
        public readonly IObservable<string> PerMonthValue;
        public readonly IObservable<string> TotalBalanceDescription;

        /// <summary>
        /// This is both fed from the plan data and pushed to directly by the submit and save-error
        /// handlers. Both kinds of value land in the same one-item buffer, so the latest one wins.
        /// </summary>
        private ReplaySubject<bool> _showLoadingIndicator;

        /// <summary>
        /// Starts false and holds whether salary editing is active. As a BehaviorSubject it hands
        /// its current value to each new subscriber, which the editing handler relies on.
        /// </summary>
        private readonly BehaviorSubject<bool> _triggerHighlightEvent = new BehaviorSubject<bool>(false);
        private readonly Subject<Unit> _startEditingEvent = new Subject<Unit>();
        private readonly Subject<AlertViewData> _error = new Subject<AlertViewData>();
        private readonly string _tag = typeof(RetirementOutlookItemViewModel).FullName;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IAnalyticsController _analyticsController;
        private readonly ILogger _logger;
        private readonly Action _didPressAction;
        private readonly IObservable<decimal> _currentBalance;
        /// <summary>
        /// A plain Subject keeps nothing, so a subscriber that attaches after a plan was pushed
        /// misses it. Once OnError is called, the subject ignores every later OnNext, so a failed
        /// refetch ends all updates.
        /// </summary>
        private readonly Subject<RetirementOutlookCardModel.Plan> _retirementOutlookData = new Subject<RetirementOutlookCardModel.Plan>();
        private readonly ReplaySubject<bool> _isPressable;

        public RetirementOutlookItemViewModel(IVeldaniaRepository veldaniaRepository,
                                              IAnalyticsController analyticsController,
                                              ILogger logger,
                                              Action didPressAction,
                                              bool isProminent,
                                              Action<DashboardViewModel.CardLoadStatus> onLoadComplete)
        {
            _veldaniaRepository = veldaniaRepository;
            _analyticsController = analyticsController;
            _logger = logger;
            _didPressAction = didPressAction;
            Style = isProminent ? DashboardItemBackgroundStyle.ProminentCard : DashboardItemBackgroundStyle.ClearBackground;
            // Picks the balance amount of the selected plan from the dashboard data and keeps the
            // latest amount for the one-time read in HandleSalarySubmitPressed.
            _currentBalance = _veldaniaRepository.GetDashboardDataObservable()
                                                 .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                                                 .SelectBalance()
                                                 .Select(it => it.Amount)
                                                 .AsReplaySubject(1);
            // False at start and for every plan. A fetch error is caught and turned into a single
            // true.
            ErrorMessageIsVisible = _retirementOutlookData.Select(_ => false)
                                                          .StartWith(false)
                                                          .Catch<bool, Exception>(err => Observable.Return(true))
                                                          .AsReplaySubject(1);
            // Example: a plan with HasSalary true gives true here, false for the salary entry
            // field and true for the caret. Before data arrives and after an error, all three are
            // false.
            PerMonthFieldIsVisible = _retirementOutlookData.Select(it => it.HasSalary)
                                                           .StartWith(false)
                                                           .Catch<bool, Exception>(err => Observable.Return(false))
                                                           .AsReplaySubject(1);
            SalaryEntryFieldIsVisible = _retirementOutlookData.Select(it => !it.HasSalary)
                                                              .StartWith(false)
                                                              .Catch<bool, Exception>(err => Observable.Return(false))
                                                              .AsReplaySubject(1);
            // True until the first plan or an error arrives, then false. HandleSalarySubmitPressed
            // turns it back on while saving.
            _showLoadingIndicator = _retirementOutlookData.Select(it => false)
                                                          .StartWith(true)
                                                          .Catch<bool, Exception>(err => Observable.Return(false))
                                                          .AsReplaySubject(1);
            LoadingIndicatorIsVisible = _showLoadingIndicator;
            CaretIsVisible = _retirementOutlookData.Select(it => it.HasSalary)
                                                   .StartWith(false)
                                                   .Catch<bool, Exception>(err => Observable.Return(false))
                                                   .AsReplaySubject(1);
            // Becomes true after any plan arrives and stays false before data arrives and after a
            // fetch error.
            _isPressable = _retirementOutlookData.Select(_ => true)
                                                 .StartWith(false)
                                                 .Catch<bool, Exception>(err => Observable.Return(false))
                                                 .AsReplaySubject(1);
            // This and TotalBalanceDescription have no Catch, so a fetch error reaches their
            // subscribers as an error.
            PerMonthValue = _retirementOutlookData.Select(MapRetirementOutlookDataToMonthlyIncome)
                                                  .AsReplaySubject(1);
            TotalBalanceDescription = _retirementOutlookData.Select(MapRetirementOutlookDataToTotalBalance)
                                                            .AsReplaySubject(1);
            // The title is shown exactly when the loader is hidden, including after a fetch error.
            TitleIsVisible = LoadingIndicatorIsVisible.Select(it => !it)
                                                      .AsReplaySubject(1);
            // Runs after every derived observable is built, because the plain subject would not
            // keep an earlier plan.
            GetRepositoryData(onLoadComplete);
        }

        public void SetUp(ISetupData setupData = null)
        {
            _logger.Debug(_tag, "did set up");
        }

        public void ViewDidShow()
        {
            _logger.Debug(_tag, "did show");
        }

        public void TearDown()
        {
            _logger.Debug(_tag, "did tear down");
        }

        public void HandleSalaryEditingStartedAction()
        {
            // Reads the current editing flag once, through the BehaviorSubject's replay, before
            // setting it to true. The analytics event therefore fires only on the false-to-true
            // step. Example: two starts in a row fire it once, and a cancel or a successful save
            // resets the flag so the next start fires it again.
            _triggerHighlightEvent.Take(1)
                                  .SafeSubscribe(isEditing =>
                                  {
                                      // event has already fired
                                      if (isEditing) return;
                                      _analyticsController.FireEvent(AnalyticsEvent.DashboardRetOutlookSalary);
                                  });
            _triggerHighlightEvent.OnNext(true);
        }

        public void HandlePressAction()
        {
            // The first _isPressable value goes through SwitchIfTrue with the salary-entry
            // visibility. True raises StartEditingEvent for the view, and false runs the card's
            // press callback.
            _isPressable.Take(1)
                        .SwitchIfTrue(SalaryEntryFieldIsVisible.Take(1))
                        .SafeSubscribe(isVisible =>
                        {
                            if (isVisible)
                            {
                                _startEditingEvent.OnNext();
                            }
                            else _didPressAction?.Invoke();
                        });
        }

        public void HandleSalarySubmitPressed(decimal amount)
        {
            // Shows the loader right away, before the balance read and the save.
            _showLoadingIndicator.OnNext(true);
            // Builds the overrides from one balance reading and the entered amount. Switch
            // subscribes to the save call, and its result goes to the success or error handler.
            _currentBalance.Take(1)
                           .Select(balance => new RetirementOutlookOverrides {CurrentBalance = balance, Salary = amount})
                           .Select(data => _veldaniaRepository.SaveRetirementOutlookData(data))
                           .Switch()
                           .Subscribe(OnSaveSalarySuccess, OnSaveSalaryError);
        }

        public void HandleSalaryCancelAction()
        {
            // Clearing the editing flag lets the next editing start fire its analytics event
            // again.
            _analyticsController.FireEvent(AnalyticsEvent.DashboardRetOutlookSalaryClose);
            _triggerHighlightEvent.OnNext(false);
        }

        /// <summary>
        /// Delegates to the calculator screen's formatter, so both screens format salary input the
        /// same way.
        /// </summary>
        public static string SalaryFormatter(string before, string after)
            => RetirementOutlookCalculatorViewModel.SalaryFormatter(before, after);

        /// <summary>
        /// Wired as the alert's OK action in OnSaveSalaryError, and only fires analytics.
        /// </summary>
        private void HandleSalaryErrorOkPressed()
        {
            _analyticsController.FireEvent(AnalyticsEvent.DashboardRetOutlookErrorSaveSalary);
        }

        private void OnSaveSalaryError(Exception e)
        {
            // Hides the loader that the submit showed. The card otherwise keeps its previous plan
            // display.
            _showLoadingIndicator.OnNext(false);
            _logger.Error(_tag, e.Message);
            var status = new EventParameter(EventParameter.Name.RetirementOutlookStatus, EventParameter.Value.Failure);
            // The failure event carries the status parameter and an error source mapped from the
            // exception.
            _analyticsController.FireEvent(AnalyticsEvent.DashboardRetOutlookSalarySubmit,
                                           status,
                                           AnalyticsUtil.MapExceptionToErrorSource(e));
            _error.OnNext(new AlertViewData
            {
                Title = LocalizedStrings.Error_Processing_Request_Message,
                PrimaryButtonText = LocalizedStrings.OK,
                PrimaryButtonAction = HandleSalaryErrorOkPressed
            });
        }
        private void OnSaveSalarySuccess(Unit unit)
        {
            // The invalidation runs before the refetch. The refetch pushes a new plan, which hides
            // the loader and, when the plan now has a salary, switches the card to the
            // monthly-income field.
            _veldaniaRepository.InvalidateRetirementOutlookCardData();
            GetRepositoryData();
            // Ends the editing session, so the next editing start fires its analytics event again.
            _triggerHighlightEvent.OnNext(false);
            var status = new EventParameter(EventParameter.Name.RetirementOutlookStatus, EventParameter.Value.Success);
            _analyticsController.FireEvent(AnalyticsEvent.DashboardRetOutlookSalarySubmit, status);
        }

        /// <summary>
        /// onLoadComplete is given only by the constructor and is null on the refetch after a save,
        /// hence the null-conditional calls.
        /// </summary>
        private void GetRepositoryData(Action<DashboardViewModel.CardLoadStatus> onLoadComplete = null)
        {
            _veldaniaRepository.GetRetirementOutlookCardDataObservable()
                               .Subscribe(dat =>
                               {
                                   _retirementOutlookData.OnNext(dat);
                                   onLoadComplete?.Invoke(DashboardViewModel.CardLoadStatus.Success);
                               }, err =>
                               {
                                   _retirementOutlookData.OnError(err);
                                   onLoadComplete?.Invoke(DashboardViewModel.CardLoadStatus.Failure);
                               });
        }

        private static string MapRetirementOutlookDataToMonthlyIncome(RetirementOutlookCardModel.Plan data)
        {
            return data.MonthlyIncome.Let(it => it.ToDollarValueString(2));
        }

        private static string MapRetirementOutlookDataToTotalBalance(RetirementOutlookCardModel.Plan data)
        {
            var balanceAtRetirement = data.BalanceAtRetirement.Let(it => it.ToDollarValueString(2));
            // Places the formatted balance at retirement into the localized template's format
            // item.
            return string.Format(LocalizedStrings.Retirement_Outlook_Retirement_Info, balanceAtRetirement);
        }
    }
}
