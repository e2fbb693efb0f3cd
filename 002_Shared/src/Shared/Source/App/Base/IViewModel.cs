/*
 * Defines the set of screens and actions the app can navigate to, along with the three lifecycle
 * calls every view model exposes: SetUp, ViewDidShow and TearDown.
 */
namespace Shared.Source.App.Base
{
  public enum NavigationDestinations
  {
    ActivityHistory,
    AssetAllocation,
    RateOfReturn,
    Dashboard,
    FinancialLiteracy,
    TermsAndConditions,
    DebugMenu,
    FullScreenError,
    FundDisclaimer,
    OriginalInvestmentsDetail,
    InvestmentsDetail,
    VestedBalance,
    VestedBalanceOld,
    VestedBalanceInfo,
    Login,
    PlanPicker,
    Profile,
    RetirementOutlookCalculator,
    RetirementOutlookConfirm,
    RetirementOutlookSeeHow,
    SavingsRate,
    SavingsRateConsequences,
    SavingsRateNotAllowed,
    SavingsRateReview,
    SuccessScreen,
    PhoneDialer,
    WhyMixMatters,
    AllFundsList,
    FundDetails,
    ModelMakeupList,
    OutlookSalaryGate,
  }

  public interface IViewModel
  {
    /// <summary>
    /// setupData defaults to null, so implementations must cope with being set up without any data.
    /// </summary>
    void SetUp(ISetupData setupData = null);

    void ViewDidShow();

    void TearDown();
  }
}
