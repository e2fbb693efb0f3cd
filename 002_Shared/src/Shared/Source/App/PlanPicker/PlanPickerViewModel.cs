/*
 * Drives a screen that lists the user's plans as cards, shows their combined balance and turns
 * user taps into navigation events. Plan lists pushed into _dashboardData feed two derived
 * streams: one rebuilds the card list and signals the refresh, the other formats the total
 * balance. Each card gets HandleCardPressed as its callback; a tap looks the plan up in the first
 * list the replay subject received, then stores the selection, logs analytics and emits
 * ToDashboard. The constructor builds both derived streams before it calls GetDashboardData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.App.Base;
using Shared.Source.Platform;
using Shared.Source.Api.Veldania;
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using Shared.Source.Session;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;


namespace Shared.Source.App.PlanPicker
{
    public partial class PlanPickerViewModel : IViewModel
    {
        /// <summary>
        /// Both strings are read from LocalizedStrings once, when the type is initialized.
        /// </summary>
        public static readonly string TotalBalanceTitle = LocalizedStrings.PlanSelector_Total_Balance;
        public static readonly string UnavailableMessage = LocalizedStrings.Login_Error_PlanInConversion_Modal_Message;

        public readonly string UserName;
        public readonly IObservable<string> TotalBalanceValue;
        public readonly IObservable<Unit> CardDataUpdated;

        public IListDataSource<PlanPickerCardViewModel> CardsList { get => _cardsList; }
        private readonly ListDataSource<PlanPickerCardViewModel> _cardsList = new ListDataSource<PlanPickerCardViewModel>();

        public IObservable<NavigationEvents> NavEvent { get => _navEvent; }

        private readonly Subject<NavigationEvents> _navEvent = new Subject<NavigationEvents>();
        /// <summary>
        /// A ReplaySubject with no buffer size keeps every list it receives, so late subscribers
        /// get all of them in order.
        /// </summary>
        private readonly ReplaySubject<IEnumerable<Plan>> _dashboardData = new ReplaySubject<IEnumerable<Plan>>();
        private readonly Subject<Exception> _error = new Subject<Exception>();

        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IBrandingHelper _brandingHelper;
        private readonly IAnalyticsController _analytics;

        public PlanPickerViewModel(
            IUserAccessController userAccessController, 
            IVeldaniaRepository veldaniaRepository, 
            IBrandingHelper brandingHelper,
            IAnalyticsController analytics)
        {
            UserName = userAccessController.UserName;
            _veldaniaRepository = veldaniaRepository;
            _brandingHelper = brandingHelper;
            _analytics = analytics;
            // MapPlansToCards refills _cardsList as a side effect, so this stream only signals
            // that the list has changed.
            CardDataUpdated = _dashboardData
                .Select(MapPlansToCards)
                .AsReplaySubject(1);

            // Views see the "$--" placeholder until the first plan list arrives.
            TotalBalanceValue = _dashboardData
                .Select(PlanPickerHelper.MapPlansToTotalBalance)
                .StartWith("$--")
                .AsReplaySubject(1);

            GetDashboardData();
        }

        public void SetUp(ISetupData setupData = null) { }

        public void ViewDidShow()
        {
            _analytics.FireEvent(AnalyticsEvent.ScreenPlanPicker);
        }

        public void TearDown() { }

        public void HandleUserNamePressed()
        {
            _navEvent.OnNext(NavigationEvents.ToProfile);
        }

        /// <summary>
        /// Bound to each card through PlanPickerHelper.MapPlansToCards, so the card passes back its
        /// plan's IId.
        /// </summary>
        private void HandleCardPressed(long iId)
        {
            GetPlan(iId).SafeSubscribe(plan =>
            {
                if (plan.PlanIsInConversion)
                {
                    HandlePlanInConversionCardPressed(plan);
                }
                else
                {
                    HandlePlanAvailableCardPressed(plan);
                }
            });
        }

        private void HandlePlanInConversionCardPressed(Plan plan)
        {
            //Do not open any popup here, because we will have to change the code with UX requirements
        }

        private void HandlePlanAvailableCardPressed(Plan plan)
        {
            // Analytics run first, while _cardsList still holds the count that is reported; the
            // selection is stored before ToDashboard goes out, and a Subject calls its subscribers
            // synchronously, so any handler of that event finds the new selection already set.
            FirePlanSelectedAnalyticsEvent(plan);
            _veldaniaRepository.SetSelectedPlanIid(plan.IId);
            _navEvent.OnNext(NavigationEvents.ToDashboard);
        }

        /// <summary>
        /// The selected plan is the first element in the incoming order, taken before FilterAndSort
        /// reorders the list; an empty list makes First throw InvalidOperationException.
        /// </summary>
        private IEnumerable<Plan> SelectFirstPlanAndSort(List<Plan> plans)
        {
            _veldaniaRepository.SetSelectedPlanIid(plans.First().IId);
            return plans.FilterAndSort();
        }

        /// <summary>
        /// Every new plan list replaces the whole card list instead of merging into it.
        /// </summary>
        private Unit MapPlansToCards(IEnumerable<Plan> plans)
        {
            var cards = PlanPickerHelper.MapPlansToCards(_brandingHelper, HandleCardPressed, plans);
            _cardsList.SetData(cards.ToList());
            return Unit.Default;
        }

        /// <summary>
        /// Take(1) on the unbounded replay subject yields the first plan list ever pushed, not the
        /// latest, and completes after it.
        /// </summary>
        private IObservable<Plan> GetPlan(long selectedIid)
        {
            return _dashboardData
                .Take(1)
                .SelectPlan(selectedIid)
                .FilterNonNull();
        }

        /// <summary>
        /// The reported plan count is the number of cards shown when the tap happens, not the
        /// number of plans before mapping.
        /// </summary>
        private void FirePlanSelectedAnalyticsEvent(Plan plan)
        {
            SetUserProperties(plan);

            EventParameter brandName = new EventParameter(
                EventParameter.Name.BrandNameSelection,
                plan.GetBrandName());
            EventParameter selectedPlanCount = new EventParameter(
                EventParameter.Name.PlanCount,
                _cardsList.ItemCount());

            _analytics.FireEvent(AnalyticsEvent.PlanPickerLoginSelection,
                brandName,
                selectedPlanCount);
        }

        private void SetUserProperties(Plan data)
        {
            // The UserId property holds the plan's IId, so a plan with IId 42 sets UserId to "42".
            var userId = data.IId.ToString();
            _analytics.SetUserProperty(UserProperty.Name.UserId, userId);

            var brandName = data.GetBrandName();
            _analytics.SetUserProperty(UserProperty.Name.BrandName, brandName);
        }

        /// <summary>
        /// Emitted through NavEvent: ToProfile when the user name is pressed, ToDashboard after an
        /// available plan is chosen.
        /// </summary>
        public enum NavigationEvents
        {
            ToProfile,
            ToDashboard
        }
    }
}
