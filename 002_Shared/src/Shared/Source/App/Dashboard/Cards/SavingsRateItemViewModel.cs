/*
 * View model for the dashboard's savings-rate card. The constructor combines the latest
 * savings-rate plan, held in a one-item replay subject that GetRepositoryData fills, with a flag
 * from the dashboard data telling whether the UpdateSavingsRate feature is present. Each pair is
 * mapped into card data with one entry per deferral, and the mapping also sets analytics user
 * properties derived from the plan. Emitted data refreshes CardShouldHandlePressEvents through
 * Also. Only the HandlePressAction overload that takes a deferral tax type forwards presses, and
 * an error in either source stream turns into _errorData.
 */
namespace Shared.Source.App.Dashboard.Cards
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using App.Base;
    using App.SavingsRate;
    using Analytics;
    using Api.Veldania;
    using GraphQL.AppModels;
    using Platform;
    using Resources.Localization;
    using Util.Extensions;
    using static global::Shared.Source.App.Dashboard.DashboardViewModel;
    using SavingsRatePlan = GraphQL.AppModels.SavingsRateModel.Plan;
    using DeferralTaxType = GraphQL.AppModels.SavingsRateModel.DeferralTaxType;
    using SavingsRateEntry = App.SavingsRate.FormattedSavingsRateCardEntry;

    public class SavingsRateItemViewModel : IDashboardItemViewModel
    {
        private readonly string _tag = typeof(SavingsRateItemViewModel).FullName;

        public IObservable<IDashboardItemData> DataUpdated { get; }
        public DashboardItemBackgroundStyle Style { get; }
        /// <summary>
        /// Set by CheckIfCardIsReady and read by the typed HandlePressAction overload.
        /// </summary>
        public bool CardShouldHandlePressEvents;

        private readonly ReplaySubject<SavingsRatePlan> _savingsRateApiData = new ReplaySubject<SavingsRatePlan>(1);

        /// <summary>
        /// Three blank entries serve as placeholder rows while loading, and the card is not
        /// interactive in this state.
        /// </summary>
        private readonly SavingsRateItemData _defaultData = new SavingsRateItemData
        {
            State = DashboardItemState.Loading,
            ShouldIndicateInteractivity = false,
            FormattedEntries = SavingsRateItemData.GetBlankEntries()
        };

        private readonly SavingsRateItemData _errorData = new SavingsRateItemData
        {
            State = DashboardItemState.Error,
            ShouldIndicateInteractivity = false,
            FormattedEntries = new List<SavingsRateEntry>()
        };

        public class SavingsRateItemData : IDashboardItemData
        {
            public DashboardItemState State { get; internal set; }
            public bool ShouldIndicateInteractivity { get; internal set; }
            public readonly string ErrorCopy = LocalizedStrings.Savings_Rate_Error_Copy;
            public readonly string Title = LocalizedStrings.Savings_Rate_Card_Title;
            public List<SavingsRateEntry> FormattedEntries { get; internal set; }

            public static List<SavingsRateEntry> GetBlankEntries() =>
                new List<SavingsRateEntry>
                {
                    new SavingsRateEntry(),
                    new SavingsRateEntry(),
                    new SavingsRateEntry(),
                };
        }

        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IAnalyticsController _analyticsController;
        private readonly ILogger _logger;
        private readonly Action<DeferralTaxType> _didPressAction;

        public SavingsRateItemViewModel(IVeldaniaRepository veldaniaRepository, IAnalyticsController analyticsController,
        ILogger logger, Action<DeferralTaxType> didPressAction, bool isProminent, Action<CardLoadStatus> onLoadComplete)
        {
            _veldaniaRepository = veldaniaRepository;
            _analyticsController = analyticsController;
            _logger = logger;
            _didPressAction = didPressAction;

            // This reads the dashboard data independently of the plan load; its value decides
            // whether the card may offer changes.
            var canUpdateSavingsRate = _veldaniaRepository.GetDashboardDataObservable().Select(it => it.Features.Contains((DashboardModel.FeatureType.UpdateSavingsRate)));

            // CombineLatest produces no mapped data until both the plan and the feature flag have
            // emitted, and it maps again whenever either one changes.
            DataUpdated = _savingsRateApiData
                .CombineLatest(canUpdateSavingsRate)
                .Select(it => MapSavingsRateData(it.Item1, it.Item2))
                .SetDefault(_defaultData)
                .OnErrorResumeNext(Observable.Return(_errorData))
                .Also(CheckIfCardIsReady);

            Style = isProminent ? DashboardItemBackgroundStyle.ProminentCard : DashboardItemBackgroundStyle.RegularCard;

            GetRepositoryData(onLoadComplete);
        }

        public void SetUp(ISetupData setupData = null)
        {
        }

        public void ViewDidShow()
        {
        }

        public void TearDown()
        {
        }

        /// <summary>
        /// This interface member does nothing; card presses are handled only through the overload
        /// that takes a tax type.
        /// </summary>
        public void HandlePressAction()
        {
        }

        public void HandlePressAction(DeferralTaxType type)
        {
            if (CardShouldHandlePressEvents)
                _didPressAction?.Invoke(type);
        }

        private void CheckIfCardIsReady(IDashboardItemData card)
        {
            // Data of any other type leaves the flag unchanged.
            if (!(card is SavingsRateItemData data)) return;
            // Only Ready counts here, so the Loading and Error data, both built with
            // ShouldIndicateInteractivity false, never enable presses.
            CardShouldHandlePressEvents = data.State == DashboardItemState.Ready && data.ShouldIndicateInteractivity;
        }

        private void GetRepositoryData(Action<CardLoadStatus> onLoadComplete)
        {
            // Success pushes the plan before reporting Success. Failure errors the subject, which
            // DataUpdated turns into _errorData; no analytics event is fired here.
            _veldaniaRepository.GetSavingsRatesObservable()
                .Subscribe(data =>
                {
                    _savingsRateApiData.OnNext(data);
                    onLoadComplete.Invoke(CardLoadStatus.Success);
                }, err =>
                {
                    _savingsRateApiData.OnError(err);
                    onLoadComplete.Invoke(CardLoadStatus.Failure);
                });
        }

        private SavingsRateItemData MapSavingsRateData(SavingsRatePlan apiData, bool allowChanges)
        {
            // One decision for the whole plan, so all entries are shown in dollars or all in
            // percentages.
            var isDollars = SavingsRateUtil.SavingsRatesAreInDollars(apiData);
            var userProperties = AnalyticsUtil.MapSavingsRateDataToUserProperties(apiData, isDollars);

            // User properties are set each time CombineLatest emits, not only on the first load.
            foreach (var (name, value) in userProperties)
            {
                _analyticsController.SetUserProperty(name, value);
            }

            return new SavingsRateItemData
            {
                State = DashboardItemState.Ready,
                ShouldIndicateInteractivity = !apiData.ReadOnly & allowChanges,
                FormattedEntries = apiData.Deferrals.Select(data => MapDeferralData(isDollars, data)).ToListOrEmpty()
            };
        }

        private static SavingsRateEntry MapDeferralData(bool isDollars, SavingsRateModel.Deferral apiData)
        {
            // A missing amount of the chosen kind is shown as 0.
            return isDollars
                ? new SavingsRateEntry(apiData.TaxType, dollarAmount: apiData.DollarAmount ?? 0)
                : new SavingsRateEntry(apiData.TaxType, percentAmount: apiData.PercentageAmount ?? 0);
        }
    }
}
