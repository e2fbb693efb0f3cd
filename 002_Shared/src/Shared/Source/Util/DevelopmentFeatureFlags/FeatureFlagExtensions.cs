/*
 * Maps each FeatureFlag to a human-readable label; a value without a case gets an empty string, so
 * a new flag needs a case here as well as its entry in DefaultFlags.
 */
namespace Shared.Source.Util.DevelopmentFeatureFlags
{
    public static class FeatureFlagExtensions
    {
        public static string Name(this FeatureFlag flag)
        {
            switch (flag)
            {
                case FeatureFlag.PlanPicker: return "PlanPicker";
                case FeatureFlag.ProfilePlanPickerRedesign: return "Profile redesign with plan picker";
                case FeatureFlag.VestedPercentageChanges: return "Vested percentage changes";
                case FeatureFlag.AssetAllocationScreen: return "Asset Allocation Screen";
                case FeatureFlag.AssetAllocationScreenTabs: return "Asset Allocation Screen tabs";
                // A verbatim string escapes a quote by doubling it, so this label reads: My
                // investments "see all funds" button.
                case FeatureFlag.MyInvestmentsSeeAllFundsButton: return @"My investments ""see all funds"" button";
                case FeatureFlag.UseOriginalInvestmentsDetailScreen: return "Use original Investments Detail Screen";
                case FeatureFlag.FundDetailsModelMakeupButton: return "Model Makeup Button on Fund Details Page";
                default: return "";
            }
        }
    }
}
