/*
 * Development feature flag names; the enum holds only the keys, with no default state or value
 * attached to any member.
 */
namespace Shared.Source.Util.DevelopmentFeatureFlags
{
    public enum FeatureFlag
    {
        PlanPicker,
        ProfilePlanPickerRedesign,
        VestedPercentageChanges,
        AssetAllocationScreen,
        AssetAllocationScreenTabs,
        MyInvestmentsSeeAllFundsButton,
        UseOriginalInvestmentsDetailScreen,
        FundDetailsModelMakeupButton
    }
}
