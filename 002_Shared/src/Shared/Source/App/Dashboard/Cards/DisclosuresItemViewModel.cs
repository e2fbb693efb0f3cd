/*
 * A dashboard card whose content never changes after construction. The constructor builds a single
 * ready-state item holding a localized button title and the caller's press callback, then pushes
 * it into a one-slot replay subject. Because of that, any subscriber to DataUpdated gets the item
 * immediately, however late it subscribes. The lifecycle methods only log. HandlePressAction
 * forwards to the stored callback.
 */
using System;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.App.Base;
using Shared.Source.Platform;

namespace Shared.Source.App.Dashboard.Cards
{
    public class DisclosuresItemViewModel: IDashboardItemViewModel, IViewModel
    {
        public IObservable<IDashboardItemData> DataUpdated => _dataUpdatedSubject;
        public DashboardItemBackgroundStyle Style { get; }

        private readonly ILogger _logger;
        private readonly string _tag = typeof(DisclosuresItemViewModel).FullName;
        private readonly DashboardItemData _data;
        /// <summary>
        /// A buffer of one lets a subscriber that attaches after the constructor still receive the
        /// item pushed there.
        /// </summary>
        private readonly ReplaySubject<DashboardItemData> _dataUpdatedSubject = new ReplaySubject<DashboardItemData>(1);

        public DisclosuresItemViewModel(ILogger logger, Action didPressAction, bool isProminent)
        {
            _logger = logger;
            Style = isProminent ? DashboardItemBackgroundStyle.ProminentCard : DashboardItemBackgroundStyle.RegularCard;

            _data = new DashboardItemData
            {
                State = DashboardItemState.Ready,
                ButtonTitle = LocalizedStrings.Dashboard_Disclosures,
                DidPressAction = didPressAction
            };
            // This is the only OnNext call, so DataUpdated carries exactly this one item.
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

        public void HandlePressAction()
        {
            // The null-conditional call means a null callback makes a press do nothing.
            _data.DidPressAction?.Invoke();
        }

        public class DashboardItemData : IDashboardItemData
        {
            public DashboardItemState State { get; internal set; }
            public string ButtonTitle { get; internal set; }
            /// <summary>
            /// A public field that is set only in the object initializer in the constructor.
            /// </summary>
            public Action DidPressAction;
        }
    }
}
