/*
 * Shows the rate-of-return card, which moves through a loading, ready or error state. The
 * constructor builds DataUpdated from a one-item replay subject and then starts the repository
 * fetch. Each rate the fetch delivers becomes a Ready item with a percentage string. _defaultData
 * is the Loading placeholder and is passed to SetDefault. A fetch error fails the subject, and
 * OnErrorResumeNext then emits _errorData. Each item also sets the flag that HandlePressAction
 * checks, so presses only reach the callback while the card shows Ready data.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Platform;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.Dashboard.Cards
{
    public class RateOfReturnItemViewModel : IDashboardItemViewModel
    {
        public class RateOfReturnItemData : IDashboardItemData
        {
            public DashboardItemState State { get; internal set; }
            public string RateOfReturn { get; internal set; }
            public string Title { get; internal set; }
            public string Description { get; internal set; }
            public string DescriptionSubtitle { get; internal set; }
        }

        public static string Title => LocalizedStrings.RoR_Card_Title;
        public static string DefaultCardDescription => LocalizedStrings.RoR_Card_Description;

        public IObservable<IDashboardItemData> DataUpdated { get; }
        public DashboardItemBackgroundStyle Style { get; }

        private readonly string _tag = typeof(RateOfReturnItemViewModel).FullName;

        /// <summary>
        /// Starts false and is set from each item DataUpdated emits, so it is true only after a
        /// Ready item. While the card shows Loading or Error data, presses are ignored.
        /// </summary>
        private bool _cardShouldHandlePressEvents = false;
        private readonly Action _didPressAction;

        /// <summary>
        /// Holds the last fetched rate. Because ReplaySubject also replays a terminal error, a view
        /// that subscribes after a failed fetch still gets the error item.
        /// </summary>
        private readonly ReplaySubject<decimal> _rateOfReturnData = new ReplaySubject<decimal>(1);
        /// <summary>
        /// Error state keeps the "- -" placeholder and clears the subtitle, so the error card shows
        /// only the error message.
        /// </summary>
        private readonly RateOfReturnItemData _errorData = new RateOfReturnItemData
        {
            RateOfReturn = AmountDefaultString,
            State = DashboardItemState.Error,
            Description = LocalizedStrings.RoR_Card_Error_Message,
            DescriptionSubtitle = null,
            Title = LocalizedStrings.RoR_Card_Title,
        };
        /// <summary>
        /// Loading state shares its texts with the Ready mapping and differs only in state and the
        /// "- -" placeholder amount.
        /// </summary>
        private readonly RateOfReturnItemData _defaultData = new RateOfReturnItemData
        {
            State = DashboardItemState.Loading,
            Description = LocalizedStrings.RoR_Card_Description,
            DescriptionSubtitle = LocalizedStrings.RoR_Card_Description_Subtitle,
            Title = LocalizedStrings.RoR_Card_Title,
            RateOfReturn = AmountDefaultString
        };

        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IAnalyticsController _analyticsController;
        private readonly ILogger _logger;
        private const string AmountDefaultString = "- -";

        public RateOfReturnItemViewModel(IVeldaniaRepository veldaniaRepository,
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
            // The lambda passed to Also compares each item's state with Ready. Example: after a
            // fetch error only _errorData arrives, so the flag stays false.
            DataUpdated = _rateOfReturnData.Select(MapRateOfReturnData)
                                           .SetDefault(_defaultData)
                                           .OnErrorResumeNext(Observable.Return(_errorData))
                                           .Also(data => _cardShouldHandlePressEvents = data.State == DashboardItemState.Ready);
            // Runs last, after DataUpdated has been built over _rateOfReturnData.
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
            // Guards against presses before data is ready or after a failure.
            if (_cardShouldHandlePressEvents)
            {
                _didPressAction?.Invoke();
            }
        }

        private void GetRepositoryData(Action<DashboardViewModel.CardLoadStatus> onLoadComplete)
        {
            // onLoadComplete is called once for every emission and once on error, and it is not
            // null-checked here.
            _veldaniaRepository.GetRateOfReturnObservable()
                               .Subscribe(data =>
                               {
                                   // An empty result pushes nothing and still reports Success, so
                                   // the card keeps whatever DataUpdated last emitted for it.
                                   if (data.HasValue)
                                   {
                                       _rateOfReturnData.OnNext(data.Value);
                                   }
                                   onLoadComplete(DashboardViewModel.CardLoadStatus.Success);
                               }, err =>
                               {
                                   // Failing the subject ends the mapped sequence, and
                                   // OnErrorResumeNext then supplies the error item.
                                   _rateOfReturnData.OnError(err);
                                   onLoadComplete(DashboardViewModel.CardLoadStatus.Failure);
                               });
        }

        /// <summary>
        /// Formats the rate with ToPercentValueString and returns a fresh Ready item that repeats
        /// the loading texts.
        /// </summary>
        private RateOfReturnItemData MapRateOfReturnData(decimal rateOfReturn)
        {
            var rorPercentageString = rateOfReturn.ToPercentValueString();

            return new RateOfReturnItemData
            {
                State = DashboardItemState.Ready,
                Description = LocalizedStrings.RoR_Card_Description,
                DescriptionSubtitle = LocalizedStrings.RoR_Card_Description_Subtitle,
                Title = LocalizedStrings.RoR_Card_Title,
                RateOfReturn = rorPercentageString
            };
        }
    }
}
