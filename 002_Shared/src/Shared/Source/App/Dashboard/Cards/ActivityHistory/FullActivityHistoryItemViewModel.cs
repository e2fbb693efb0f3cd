/*
 * Activity-history card that loads the full history and does not force interactivity. An empty
 * history is therefore not pressable, and a non-empty one becomes pressable only when the
 * repository returns more than five entries.
 */
using System;
using System.Collections.Generic;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Platform;
using IActivityHistoryEntry = Shared.Source.GraphQL.AppModels.ActivityHistoryModel.IActivityHistoryEntry;

namespace Shared.Source.App.Dashboard.Cards.ActivityHistory
{
    public class FullActivityHistoryItemViewModel : ActivityHistoryItemBaseViewModel
    {
        public FullActivityHistoryItemViewModel(IVeldaniaRepository veldaniaRepository, IAnalyticsController analyticsController, ILogger logger, Action didPressAction, bool isProminent, Action<DashboardViewModel.CardLoadStatus> onLoadComplete) :
            base(veldaniaRepository, analyticsController, logger, didPressAction, isProminent, onLoadComplete)
        { }

        protected override IObservable<List<IActivityHistoryEntry>> GetRepositoryData(IVeldaniaRepository repo)
        {
            return repo.GetFullActivityHistoryObservable();
        }

        protected override ActivityHistoryItemData MapActivityHistoryEntryList(List<IActivityHistoryEntry> activityHistoryEntryList)
        {
            // With false, e.g. five entries give a Ready card that ignores presses, and six
            // entries give one that forwards them.
            return MapActivityHistoryEntryList(activityHistoryEntryList, false);
        }
    }
}
