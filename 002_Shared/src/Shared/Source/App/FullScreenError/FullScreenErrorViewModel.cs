/*
 * Backs a full-screen error page that offers a retry of the dashboard data load and a logout. A
 * retry reads the in-progress flag, marks it busy, fires an analytics event and subscribes to the
 * repository's dashboard data. Completion or error clears the flag, and a successful result
 * becomes a navigation event chosen by plan count. The static texts come from localized resources.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Source.Api.Veldania;
using Shared.Source.Analytics;
using Shared.Source.Platform;
using Shared.Source.Session;
using Shared.Source.Util.Extensions;
using Shared.Resources.Localization;

namespace Shared.Source.App.FullScreenError
{
    public class FullScreenErrorViewModel
    {
        private readonly Subject<NavigationEvents> _navEvent = new Subject<NavigationEvents>();
        public IObservable<NavigationEvents> NavEvent => _navEvent;

        public static string Title => LocalizedStrings.Full_Screen_Error_Title;
        public static string Subtitle => LocalizedStrings.Full_Screen_Error_Subtitle;
        public static string RetryButtonTitle => LocalizedStrings.Full_Screen_Error_Retry_Button_Title;
        public static string LogoutButtonTitle => LocalizedStrings.Full_Screen_Error_Logout_Button_Title;

        private readonly string _tag = typeof(FullScreenErrorViewModel).Name;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IUserAccessController _userAccessController;
        private readonly IAnalyticsController _analyticsController;
        private readonly ILogger _logger;

        /// <summary>
        /// Starts false; as a BehaviorSubject it hands its latest value to each new subscriber,
        /// which the retry chain relies on.
        /// </summary>
        private readonly BehaviorSubject<bool> _apiCallInProgress = new BehaviorSubject<bool>(false);
        public IObservable<bool> ApiCallInProgress => _apiCallInProgress;


        public FullScreenErrorViewModel(IVeldaniaRepository veldaniaRepository, IUserAccessController userAccessController, ILogger logger, IAnalyticsController analyticsController)
        {
            _veldaniaRepository = veldaniaRepository;
            _userAccessController = userAccessController;
            _logger = logger;
            _analyticsController = analyticsController;
        }

        public void RetryGetDashboardData()
        {
            // Take(1) reads only the current flag value, and the extension steps act on that one
            // value. The repository observable handed to SwitchIfFalse is created when this chain
            // is built, before any flag check.
            _apiCallInProgress.Take(1)
                .DoIfFalse(() =>
                {
                    _apiCallInProgress.OnNext(true);
                    _analyticsController.FireEvent(AnalyticsEvent.DashboardErrorSorry, new EventParameter(EventParameter.Name.ErrorSelection, EventParameter.Value.Retry));
                })
                .SwitchIfFalse(_veldaniaRepository.GetDashboardDataObservable())
                .DoOnComplete(() => _apiCallInProgress.OnNext(false))
                .Subscribe(OnRetrySuccess, err =>
                {
                    // An error ends the sequence without the completion step, so the flag is
                    // cleared here as well.
                    _apiCallInProgress.OnNext(false);
                    _logger.Error(_tag, err.Message);
                });
        }

        private void OnRetrySuccess(GraphQL.AppModels.DashboardModel data)
        {
            // Zero remaining plans emit no navigation event and leave the page as it is; one plan
            // is selected and leads to the dashboard; two or more lead to the plan picker.
            var plansList = data.Plans.FilterAndSort().ToListOrEmpty();
            if (plansList.Count > 0)
            {
                if (plansList.Count == 1)
                {
                    // Stored before ToDashboard is emitted, so a subscriber handling that event
                    // already sees the selection.
                    _veldaniaRepository.SetSelectedPlanIid(plansList[0].IId);
                    _navEvent.OnNext(NavigationEvents.ToDashboard);
                }
                else
                {
                    _navEvent.OnNext(NavigationEvents.ToPlanPicker);
                }
            }
        }

        public void HandleLogoutButtonPressed()
        {
            // The analytics event is sent before the logout call.
            _analyticsController.FireEvent(AnalyticsEvent.DashboardErrorSorry, new EventParameter(EventParameter.Name.ErrorSelection, EventParameter.Value.LogOut));
            _userAccessController.Logout(LogoutReason.Default);
        }

        public enum NavigationEvents
        {
            ToPlanPicker,
            ToDashboard
        }
    }
}
