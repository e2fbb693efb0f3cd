/*
 * Drives the activity history screen. It fetches the full history once and keeps the result in a
 * one-item replay subject. From that subject it derives the displayable entry list, a single error
 * or zero-state signal, and a screen analytics event. Because the subject replays its last list or
 * its error to each new subscriber, the pipelines built in the constructor and the later
 * ViewDidShow subscription all see the same fetch result. Dismissing the screen emits on a
 * separate observable and fires navigation to the dashboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using static Shared.Source.GraphQL.AppModels.ActivityHistoryModel;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.ActivityHistory
{
    public class ActivityHistoryViewModel : NavigationViewModel, IViewModel
    {
        private readonly string _tag = typeof(ActivityHistoryViewModel).Name;
        private readonly ILogger _logger;
        private readonly IAnalyticsController _analyticsController;
        private readonly IVeldaniaRepository _veldaniaRepository;
        /// <summary>
        /// A buffer size of 1 keeps only the latest list; a failed fetch is stored as the terminal
        /// error and is replayed as well.
        /// </summary>
        private readonly ReplaySubject<List<IActivityHistoryEntry>> _activityHistoryData = new ReplaySubject<List<IActivityHistoryEntry>>(1);
        private readonly Subject<object> _dismissScreenSubject = new Subject<object>();
        public static string Title => LocalizedStrings.Activity_History_Screen_Title;
        public static string CloseButtonTitle => LocalizedStrings.Close;
        public static string ErrorCopy => LocalizedStrings.Activity_History_Detail_Error_Copy;
        public static string ZeroStateCopy => LocalizedStrings.Activity_History_Detail_Zero_State;

        public IObservable<IBrand> PartnerBrand { get; }
        public IObservable<object> DismissScreenObservable => _dismissScreenSubject;

        public readonly IObservable<ErrorState> Error;
        public readonly IObservable<List<FormattedActivityHistoryEntry>> ActivityHistoryEntryList;

        public ActivityHistoryViewModel(ILogger logger,
                                        IAnalyticsController analyticsController,
                                        IVeldaniaRepository veldaniaRepository,
                                        IBrandingHelper brandingHelper) : base(analyticsController)
        {
            _logger = logger;
            _analyticsController = analyticsController;
            _veldaniaRepository = veldaniaRepository;

            PartnerBrand = _veldaniaRepository.GetDashboardDataObservable()
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBrand()
                .MapBrand(brandingHelper);

            // TakeLast(1) waits for the combined observable to complete, which happens once both
            // inner Take(1) streams finish. It then emits only the final non-NoError state, so a
            // non-empty list produces no Error value at all.
            Error = GetErrorObservable()
                .Where(it => it != ErrorState.NoError)
                .TakeLast(1);

            // A failed fetch is replaced with null and then filtered out, so on error this list
            // never emits and the Error observable drives the screen instead. Entries missing a
            // name or amount are dropped by the mapper.
            ActivityHistoryEntryList = _activityHistoryData
                .Catch(Observable.Return((List<IActivityHistoryEntry>)null)) // if there was an exception, just return null (zero state)
                .FilterNonNull()
                .Select(MapActivityHistoryEntryList);

            // Called last, so the history request starts only after every derived observable
            // exists; the replay subject would still deliver the result to later subscribers.
            GetActivityHistoryData();
        }

        private void GetActivityHistoryData()
        {
            _veldaniaRepository.GetFullActivityHistoryObservable().Subscribe(_activityHistoryData);
        }

        public void SetUp()
        {
            _logger.Debug(_tag, "SetUp");
        }

        public void TearDown()
        {
            _logger.Debug(_tag, "TearDown");
        }

        public void SetUp(ISetupData setupData = null) { }

        public void ViewDidShow()
        {
            _logger.Debug(_tag, "ViewDidShow");

            // Reports the list size on success, or the failure and its source if the fetch
            // errored; Take(1) limits this to one event per call.
            _activityHistoryData.Take(1)
                                .Select(it => it.Count)
                                .Subscribe(FireAnalyticsEvent, FireAnalyticsEvent);
        }

        public void HandleDismissAction()
        {
            _dismissScreenSubject.OnNext();

            FireNavEvent(NavigationDestinations.Dashboard);
        }

        private void FireAnalyticsEvent(int itemCount)
        {
            var numberOfItemParam = new EventParameter(EventParameter.Name.RecentActivityCount, itemCount);
            var statusParam = new EventParameter(EventParameter.Name.RecentActivityStatus, EventParameter.Value.Success);

            _analyticsController.FireEvent(AnalyticsEvent.ScreenRecentActivity, numberOfItemParam, statusParam);
        }

        private void FireAnalyticsEvent(Exception ex)
        {
            var statusParam = new EventParameter(EventParameter.Name.RecentActivityStatus, EventParameter.Value.Failure);
            var sourceParam = AnalyticsUtil.MapExceptionToErrorSource(ex);

            _analyticsController.FireEvent(AnalyticsEvent.ScreenRecentActivity, statusParam, sourceParam);
        }

        // begin private util / map functions
        private static List<FormattedActivityHistoryEntry> MapActivityHistoryEntryList(List<IActivityHistoryEntry> activityHistoryEntryList)
        {
            // Each raw entry is formatted first, then dropped if its name or main amount came out
            // null or empty.
            return activityHistoryEntryList.Select(item => new FormattedActivityHistoryEntry(item))
                                           .Where(item => item.HasAllRequiredElements)
                                           .ToList();
        }

        private static IObservable<string> MapActivityHistoryException(Exception ex)
        {
            return Observable.Return("exception");
        }

        private IObservable<ErrorState> GetErrorObservable()
        {
            // see if activity history observable emitted an error
            var activityHistoryErrorObservable = _activityHistoryData.Take(1).Select(it => false)
                .Catch((Exception err) => Observable.Return(true))
                .StartWith(false);

            // see if the activity history list is an empty array
            var activityHistoryZeroStateObservable = _activityHistoryData.Take(1).Select(it => it.Count == 0)
                .Catch((Exception err) => Observable.Return(true))
                .StartWith(false);

            return activityHistoryErrorObservable.CombineLatest(activityHistoryZeroStateObservable,
                (activityHistoryError, zeroState) =>
                {
                    // A failed fetch makes both flags true and yields ActivityHistoryError. An
                    // empty list gives (false, true) and ZeroState. A non-empty list gives
                    // NoError, which the constructor filters out.
                    if (activityHistoryError && zeroState)
                    {
                        return ErrorState.ActivityHistoryError;
                    }
                    if (zeroState)
                    {
                        return ErrorState.ZeroState;
                    }
                    if (activityHistoryError)
                    {
                        return ErrorState.ActivityHistoryError;
                    }
                    return ErrorState.NoError;
                });
        }

        public enum ErrorState
        {
            NoError,
            ZeroState,
            ActivityHistoryError,
        }
    }
}
