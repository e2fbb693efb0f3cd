/*
 * Builds a dashboard card whose content never changes after construction. The constructor fills
 * one data object with localized texts, sets its state to Ready and stores the press callback in
 * it. It then pushes that object into a one-item replay subject, so any view that subscribes to
 * DataUpdated later still receives it. Setup, show and teardown only log, and a press runs the
 * stored callback.
 */
using Shared.Resources.Localization;
using Shared.Source.App.Base;
using Shared.Source.Platform;
using System;
using System.Reactive.Subjects;

namespace Shared.Source.App.Dashboard.Cards
{
    public class FinancialLiteracyItemViewModel : IDashboardItemViewModel
    {
        /// <summary>
        /// The setters are internal, so code outside this assembly can read the values but not
        /// change them. DidPressAction is a public field, not a property.
        /// </summary>
        public class DashboardItemData : IDashboardItemData
        {
            public DashboardItemState State { get; internal set; }
            public string CardTitle { get; internal set; }
            public string Title { get; internal set; }
            public string Copy { get; internal set; }
            public string SeeMoreButtonTitle { get; internal set; }
            public Action DidPressAction;
        }

        public IObservable<IDashboardItemData> DataUpdated => _dataUpdatedSubject;
        public DashboardItemBackgroundStyle Style { get; }

        private readonly string _tag = typeof(FinancialLiteracyItemViewModel).FullName;
        private readonly ILogger _logger;
        /// <summary>
        /// A buffer of one keeps the single pushed item for every later subscriber. The subject is
        /// never completed.
        /// </summary>
        private readonly ReplaySubject<DashboardItemData> _dataUpdatedSubject = new ReplaySubject<DashboardItemData>(1);
        private readonly DashboardItemData _data;

        public FinancialLiteracyItemViewModel(ILogger logger,
                                              Action didPressAction,
                                              bool isProminent)
        {
            _logger = logger;
            Style = isProminent ? DashboardItemBackgroundStyle.ProminentCard : DashboardItemBackgroundStyle.RegularCard;
            _data = new DashboardItemData
                      {
                          State = DashboardItemState.Ready,
                          Title = LocalizedStrings.Financial_Literacy_Title,
                          CardTitle = LocalizedStrings.Financial_Literacy_Card_Title,
                          Copy = LocalizedStrings.Financial_Literacy_Card_Copy,
                          SeeMoreButtonTitle = LocalizedStrings.Financial_Literacy_Card_See_More_Button_Text,
                          DidPressAction = didPressAction,
                      };
            // This is pushed only once, here; views that subscribe after construction depend on
            // the replay buffer to get it.
            _dataUpdatedSubject.OnNext(_data);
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

        /// <summary>
        /// Runs the callback held in the data object, and does nothing when that callback is null.
        /// </summary>
        public void HandlePressAction()
        {
            _data.DidPressAction?.Invoke();
        }
    }
}
