/*
 * Reactive and plain helpers that pick plans, brands, balances and funds out of dashboard and
 * investment data. The observable variants only project each emitted item and add no buffering or
 * subscriptions of their own. Lookups by id differ on a miss: some fall back to the first item,
 * while others return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util;
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using static Shared.Source.GraphQL.AppModels.FundDetailsModel;
using static Shared.Source.GraphQL.AppModels.InvestmentsModel;
using Plan = Shared.Source.GraphQL.AppModels.DashboardModel.Plan;

namespace Shared.Source.Api.Veldania {
    public static class VeldaniaRepositoryExtensions {
        public static IObservable<Plan> SelectFirstPlan(this IObservable<DashboardModel> dashboardData) =>
            dashboardData
                .Select(data => data.Plans.FirstOrDefault());

        /// <summary>
        /// On an unknown iId this overload falls back to the first plan, returning null only when
        /// there are no plans; the DashboardModel and IEnumerable overloads below return null on a
        /// miss instead.
        /// </summary>
        public static IObservable<Plan> SelectPlan(this IObservable<DashboardModel> dashboardData, long iId) =>
            dashboardData
                .Select(data => {
                    var plan = data.Plans.FirstOrDefault(it => it.IId == iId);
                    if (plan != null) {
                        return plan;
                    }
                    return data.Plans.FirstOrDefault();
                });

        public static Plan SelectPlan(this DashboardModel dashboardData, long iId) => dashboardData.Plans.SelectPlan(iId);

        public static IObservable<Plan> SelectPlan(this IObservable<IEnumerable<Plan>> source, long iId) =>
            source.Select(plans => plans.SelectPlan(iId));
        
        public static Plan SelectPlan(this IEnumerable<Plan> plans, long iId) => plans.FirstOrDefault(it => it.IId == iId);

        /// <summary>
        /// A null brand, meaning no plan or no brand on it, maps to the helper's default brand
        /// rather than being forwarded.
        /// </summary>
        public static IObservable<IBrand> MapBrand(this IObservable<BrandIdentifier?> brandData, IBrandingHelper helper) =>
            brandData
                .Select(brand =>
                    brand == null ? helper.Default : helper.MapBrand(brand.Value));

        public static string GetBrandName(this Plan plan) => plan.PlanBrand.ToString();

        public static IObservable<BrandIdentifier?> SelectBrand(this IObservable<Plan> planData) =>
            planData.Select(data => data?.PlanBrand);

        public static IObservable<BalanceAsOfDate> SelectBalance(this IObservable<Plan> planData) =>
            planData.Select(data => data?.FinancialSummary.FirstOrDefault());

        /// <summary>
        /// A null id and an unmatched id both give the first investment; an empty list gives null.
        /// </summary>
        public static IObservable<IFund> SelectInvestmentWithId(this IObservable<List<IFund>> investmentsObservable, string investmentId) =>
            investmentsObservable.Select(investments => investmentId == null ? investments.FirstOrDefault() : investments.FirstOrDefault(investment => investment.Id == investmentId) ?? investments.FirstOrDefault());

        public static IObservable<PlanFund> SelectFundDetailsWithId(this IObservable<List<PlanFund>> fundDetailsObservable, string investmentId) =>
            fundDetailsObservable.Select(details => investmentId == null ? details.FirstOrDefault() : details.FirstOrDefault(investment => investment.Id == investmentId) ?? details.FirstOrDefault());

        public static decimal? SelectBalanceAmount(this Plan plan) => plan?.FinancialSummary?.FirstOrDefault()?.Amount;

        /// <summary>
        /// Drops shut-off plans, then puts usable plans before in-conversion or terminated ones
        /// (false sorts before true), then orders by larger balance first, then by name. For
        /// example, plans A with balance 100, B with balance 500 in conversion, and C with balance
        /// 300 give C, A, B. A plan with no balance sorts last within its group, since null
        /// compares lowest.
        /// </summary>
        public static IEnumerable<Plan> FilterAndSort(this IEnumerable<Plan> source) => source
            .Where(plan => !plan.PlanIsShutOff)
            .OrderBy(plan => plan.PlanIsInConversion || plan.Status == AccountStatus.Terminated)
            .ThenByDescending(plan => plan.SelectBalanceAmount())
            .ThenBy(plan => plan.PlanName);
    }
}
