/*
 * Base view model for the dashboard's activity-history card. The constructor builds DataUpdated
 * and starts loading at once. Subclasses choose which repository observable to read and whether
 * the card is forced to be interactive. Each loaded entry list goes into a one-item replay subject
 * and is mapped to card data, with _defaultData supplied through SetDefault. If the subject
 * errors, the stream continues with the fixed _errorData. UpdatePressEventsFlag is attached
 * through Also so that emitted data decides whether HandlePressAction forwards to the supplied
 * callback. A load failure also fires an analytics event and reports Failure to the caller's
 * completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.App.Base;
using Shared.Source.App.Dashboard;
using Shared.Source.App.ActivityHistory;
using Shared.Source.Api.Veldania;
using Shared.Source.Analytics;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Platform;
using Shared.Source.Util.Extensions;
using static Shared.Source.App.Dashboard.DashboardViewModel;
using IActivityHistoryEntry = Shared.Source.GraphQL.AppModels.ActivityHistoryModel.IActivityHistoryEntry;

namespace Shared.Source.App.Dashboard.Cards.ActivityHistory
{
    public abstract class ActivityHistoryItemBaseViewModel : IDashboardItemViewModel
    {
        private readonly string _tag = typeof(ActivityHistoryItemBaseViewModel).FullName;
        /// <summary>
        /// Caps the rows shown on the card, and is also the count above which a non-forced card
        /// becomes interactive.
        /// </summary>
        private const int MaxNumberOfItemsToDisplay = 5;
        /// <summary>
        /// A buffer of one replays the latest list, or the terminal error, to subscribers that
        /// arrive after loading has finished.
        /// </summary>
        private readonly ReplaySubject<List<IActivityHistoryEntry>> _activityHistoryEntryList = new ReplaySubject<List<IActivityHistoryEntry>>(1);
        private readonly Action _didPressAction;
        /// <summary>
        /// Stays false until UpdatePressEventsFlag sees Ready or Empty data that indicates
        /// interactivity.
        /// </summary>
        private bool _cardShouldHandlePressEvents;

        public static string SeeMoreButtonAccessibilityString => AccessibilityStrings.ActivityHistoryCard_SeeMoreButton;

        private readonly ILogger _logger;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IAnalyticsController _analyticsController;

        public IObservable<IDashboardItemData> DataUpdated { get; }
        public DashboardItemBackgroundStyle Style { get; }

        private readonly ActivityHistoryItemData _errorData = new ActivityHistoryItemData
        {
            State = DashboardItemState.Error,
            Copy = LocalizedStrings.Activity_History_Card_Error_Copy,
            ShouldIndicateInteractivity = false
        };

        /// <summary>
        /// Has five blank rows to match MaxNumberOfItemsToDisplay. Its ShouldIndicateInteractivity
        /// is true, but the Loading state still keeps the press flag false.
        /// </summary>
        private readonly ActivityHistoryItemData _defaultData = new ActivityHistoryItemData
        {
            State = DashboardItemState.Loading,
            ShouldIndicateInteractivity = true,
            FormattedActivityEntries = new List<FormattedActivityHistoryEntry>
            {
                new FormattedActivityHistoryEntry(),
                new FormattedActivityHistoryEntry(),
                new FormattedActivityHistoryEntry(),
                new FormattedActivityHistoryEntry(),
                new FormattedActivityHistoryEntry(),
            }
        };

        public class ActivityHistoryItemData : IDashboardItemData
        {
            public bool ShouldIndicateInteractivity;
            public DashboardItemState State { get; internal set; }
            public string Copy { get; internal set; }
            public readonly string Title = LocalizedStrings.Activity_History_Card_Title;
            public readonly string SeeMoreButtonTitle = LocalizedStrings.Activity_History_Card_See_More_Button_Text;
            public List<FormattedActivityHistoryEntry> FormattedActivityEntries { get; internal set; }
        }

        protected ActivityHistoryItemBaseViewModel(IVeldaniaRepository veldaniaRepository, IAnalyticsController analyticsController, ILogger logger, Action didPressAction, bool isProminent, Action<CardLoadStatus> onLoadComplete)
        {
            _logger = logger;
            _veldaniaRepository = veldaniaRepository;
            _analyticsController = analyticsController;
            _didPressAction = didPressAction;

            Style = isProminent
                ? DashboardItemBackgroundStyle.ProminentCard
                : DashboardItemBackgroundStyle.RegularCard;

            // Select binds to the one-argument abstract mapper, so the subclass decides how
            // interactivity is forced. OnErrorResumeNext replaces a failed load with _errorData.
            DataUpdated = _activityHistoryEntryList
                .Select(MapActivityHistoryEntryList)
                .SetDefault(_defaultData)
                .OnErrorResumeNext(Observable.Return(_errorData))
                .Also(UpdatePressEventsFlag);

            // This calls the abstract GetRepositoryData from the base constructor, so an override
            // runs before the derived constructor body and must not rely on state that body sets.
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

        public void HandlePressAction()
        {
            if (_cardShouldHandlePressEvents)
                _didPressAction?.Invoke();
        }

        private void UpdatePressEventsFlag(ActivityHistoryItemData data)
        {
            // Cleared first, so null data, Loading data or error data all leave presses ignored.
            _cardShouldHandlePressEvents = false;
            if (data == null) return;
            _cardShouldHandlePressEvents = (data.State == DashboardItemState.Ready || data.State == DashboardItemState.Empty) && data.ShouldIndicateInteractivity;
        }

        private void GetRepositoryData(Action<CardLoadStatus> onLoadComplete)
        {
            // On success the list is pushed before Success is reported. On failure the subject is
            // errored, which DataUpdated turns into _errorData, and then analytics fires and
            // Failure is reported.
            GetRepositoryData(_veldaniaRepository)
                .Subscribe(data =>
                {
                    _activityHistoryEntryList.OnNext(data);
                    onLoadComplete.Invoke(CardLoadStatus.Success);
                },
                err =>
                {
                    _activityHistoryEntryList.OnError(err);
                    FireAnalyticsEvent(err);
                    onLoadComplete.Invoke(CardLoadStatus.Failure);
                });
        }

        private void FireAnalyticsEvent(Exception ex)
        {
            var screenStatus = new EventParameter(EventParameter.Name.RecentActivityStatus, EventParameter.Value.Failure);
            var errorSource = AnalyticsUtil.MapExceptionToErrorSource(ex);
            _analyticsController.FireEvent(AnalyticsEvent.ScreenDashboardCardLoadError, screenStatus, errorSource);
        }

        /// <summary>
        /// An empty list gives an Empty card whose interactivity is just forceInteractive. A
        /// non-empty list is formatted, entries missing required elements are dropped, and at most
        /// five are kept.
        /// </summary>
        protected static ActivityHistoryItemData MapActivityHistoryEntryList(List<IActivityHistoryEntry> activityHistoryEntryList, bool forceInteractive)
        {
            if (activityHistoryEntryList.Count == 0)
            {
                return new ActivityHistoryItemData
                {
                    State = DashboardItemState.Empty,
                    Copy = LocalizedStrings.Activity_History_Card_Zero_Copy,
                    ShouldIndicateInteractivity = forceInteractive
                };
            }

            var activityHistoryCardEntries = activityHistoryEntryList
                .Select(item => new FormattedActivityHistoryEntry(item))
                .Where(item => item.HasAllRequiredElements)
                .Take(MaxNumberOfItemsToDisplay)
                .ToList();

            // Uses the raw count from before filtering. E.g. with seven entries, three of them
            // incomplete, four rows are shown and the card is still interactive because 7 > 5. If
            // every entry is incomplete, the card is Ready with no rows rather than Empty.
            var interactive = forceInteractive || activityHistoryEntryList.Count > MaxNumberOfItemsToDisplay;

            return new ActivityHistoryItemData
            {
                State = DashboardItemState.Ready,
                FormattedActivityEntries = activityHistoryCardEntries,
                ShouldIndicateInteractivity = interactive
            };
        }

        /// <summary>
        /// Subclasses supply forceInteractive here by calling the static overload.
        /// </summary>
        protected abstract ActivityHistoryItemData MapActivityHistoryEntryList(List<IActivityHistoryEntry> activityHistoryEntryList);

        /// <summary>
        /// Supplies the observable that GetRepositoryData subscribes to once, from the base
        /// constructor.
        /// </summary>
        protected abstract IObservable<List<IActivityHistoryEntry>> GetRepositoryData(IVeldaniaRepository repo);
    }
}
