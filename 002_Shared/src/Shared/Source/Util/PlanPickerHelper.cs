/*
 * Turns plans into picker card view models and sums their primary balances into one dollar string.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Resources.Localization;
using Shared.Source.App.PlanPicker;
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using Shared.Source.Util.Extensions;

namespace Shared.Source.Util
{
    public static class PlanPickerHelper
    {
        public static IEnumerable<PlanPickerCardViewModel> MapPlansToCards(
            IBrandingHelper brandingHelper,
            System.Action<long> handleCardPressed,
            IEnumerable<Plan> plans)
        {
            // isOnlyPlan is true only when there is exactly one plan. plans is counted again for
            // each plan mapped.
            return plans.Select((plan) => MapPlanToCardData(brandingHelper, handleCardPressed, plan, plans.Count() == 1));
        }

        private static PlanPickerCardViewModel MapPlanToCardData(
            IBrandingHelper brandingHelper,
            System.Action<long> handleCardPressed,
            Plan plan,
            bool isOnlyPlan)
        {
            return new PlanPickerCardViewModel(brandingHelper, handleCardPressed, plan, isOnlyPlan);
        }

        public static string MapPlansToTotalBalance(IEnumerable<Plan> plans)
        {
            // Balances are summed from a 0 seed, so an empty plan list gives "$0.00" under en-US
            // separators.
            return plans
                .Select(MapPlanToBalanceAmount)
                .Aggregate(0m, (a, b) => a + b)
                .ToDollarValueString();
        }

        public static decimal MapPlanToBalanceAmount(Plan plan)
        {
            // A plan with an empty balance list counts as 0.
            var balances = plan.FinancialSummary;
            // The first item is the primary balance.
            return balances.ElementAtOrDefault(0)?.Amount ?? 0;
        }
    }
}
