/*
 * Holds in-memory development feature switches: Flags starts as a copy of DefaultFlags, Update
 * changes or adds entries in that copy, and Reset replaces it with a fresh copy, dropping
 * overrides while the defaults themselves stay unmodified.
 */
using System.Collections.Generic;

namespace Shared.Source.Util.DevelopmentFeatureFlags
{
    public static class DevelopmentFeatureFlags
    {
        private static readonly Dictionary<FeatureFlag, bool> DefaultFlags = new Dictionary<FeatureFlag, bool>()
        {
            {FeatureFlag.PlanPicker, true},
            {FeatureFlag.ProfilePlanPickerRedesign, true},
            {FeatureFlag.VestedPercentageChanges, true},
            {FeatureFlag.AssetAllocationScreen, false},
            {FeatureFlag.AssetAllocationScreenTabs, false},
            {FeatureFlag.MyInvestmentsSeeAllFundsButton, false},
            {FeatureFlag.UseOriginalInvestmentsDetailScreen, false},
            {FeatureFlag.FundDetailsModelMakeupButton, true},
        };

        private static Dictionary<FeatureFlag, bool> Flags = new Dictionary<FeatureFlag, bool>(DefaultFlags);

        public static bool IsEnabled(FeatureFlag flag)
		{
            // A flag absent from both the defaults and every Update throws KeyNotFoundException,
            // so each new FeatureFlag needs a default entry.
            return Flags[flag];
        }

        public static void Update(FeatureFlag flag, bool newState)
        {
            Flags[flag] = newState;
        }

        public static void Reset()
        {
            Flags = new Dictionary<FeatureFlag, bool>(DefaultFlags);
        }
    }
}
