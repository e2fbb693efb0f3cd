/*
 * Derives boolean feature switches from a stream of enabled-feature lists. Each operator maps
 * every emitted list to whether it contains the relevant FeatureType, so subscribers get a fresh
 * flag each time a list is emitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Shared.Source.GraphQL.AppModels;
using static Shared.Source.GraphQL.AppModels.DashboardModel;

namespace Shared.Source.Api.Veldania {
    public static class FeatureFlagExtensions {
        public static IObservable<bool> VestedBalanceFlag(this IObservable<List<FeatureType>> features) => features.Select(it => it.Contains(FeatureType.VestedBalances));
        public static IObservable<bool> InvestmentsFlag(this IObservable<List<FeatureType>> features) => features.Select(it => it.Contains(FeatureType.Investments));
        public static IObservable<bool> UpdateSavingsRateChangeFlag(this IObservable<List<FeatureType>> features) => features.Select(it => it.Contains(FeatureType.UpdateSavingsRate));
        /// <summary>
        /// True when either feature is present; for example, a list holding only VestedBalances
        /// yields true.
        /// </summary>
        public static IObservable<bool> InvestmentsOrVestedBalanceFlag(this IObservable<List<FeatureType>> features) => features.Select(it => it.Contains(FeatureType.Investments) || it.Contains(FeatureType.VestedBalances));

    }
}
