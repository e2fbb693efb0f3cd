/*
 * Placeholder dashboard card that never loads data. The constructor pushes a single Loading state
 * into a one-item replay subject, so every subscriber to DataUpdated receives that state and
 * nothing after it. The lifecycle and press methods only write debug log lines.
 */
namespace Shared.Source.App.Dashboard.Cards
{
    using System;
    using System.Reactive.Subjects;
    using App.Base;
    using Platform;

    public class SimpleItemViewModel : IDashboardItemViewModel
    {
        private readonly string _tag = typeof(SimpleItemViewModel).FullName;
        private readonly ReplaySubject<DashboardItemData> _dataUpdatedSubject = new ReplaySubject<DashboardItemData>(1);

        public IObservable<IDashboardItemData> DataUpdated => _dataUpdatedSubject;
        public DashboardItemBackgroundStyle Style { get; private set; }

        public class DashboardItemData : IDashboardItemData
        {
            public DashboardItemState State { get; internal set; }
        }

        private readonly ILogger _logger;

        public SimpleItemViewModel(ILogger logger, bool isProminent)
        {
            _logger = logger;
            Style = isProminent ? DashboardItemBackgroundStyle.ProminentCard : DashboardItemBackgroundStyle.RegularCard;
            // Emitted in the constructor, and the replay buffer still delivers it to subscribers
            // that attach later.
            _dataUpdatedSubject.OnNext(new DashboardItemData {State = DashboardItemState.Loading});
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
            _logger.Debug(_tag, "press action");
        }
    }
}
