/*
 * Turns one dashboard Plan into the state a plan-picker card shows: brand, name, plan id, first
 * balance and visibility flags, plus a tap action that passes the plan's IId to the supplied
 * callback.
 */
using System;
using System.Linq;
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.PlanPicker
{
    public class PlanPickerCardViewModel : IListDataSourceItem
    {
        public IBrand Brand { get; }
        public string Name { get; }
        public bool ShowChevron { get; }
        public string PlanNumber { get; }
        public readonly bool ShowBalance;
        public readonly bool ShowUnavailableMessage;
        public string Balance { get; }
        public Action HandleCardSelected { get; }

        public PlanPickerCardViewModel(
            IBrandingHelper brandingHelper,
            Action<long> onSelected,
            Plan plan,
            bool isOnlyPlan)
        {
            Brand = brandingHelper.MapBrand(plan.PlanBrand);
            Name = plan.PlanName;
            // The chevron appears only for a plan that is not in conversion and is not the only
            // plan.
            ShowChevron = !plan.PlanIsInConversion && !isOnlyPlan;
            PlanNumber = plan.PlanId;
            // An empty FinancialSummary gives null here, so Balance stays null.
            var financialSummary = plan.FinancialSummary.ElementAtOrDefault(0);
            Balance = financialSummary?.Amount.ToDollarValueString(2);
            HandleCardSelected = () => onSelected.Invoke(plan.IId);
            ShowBalance = !plan.PlanIsInConversion;
            ShowUnavailableMessage = plan.PlanIsInConversion;
        }
    }
}
