/*
 * A typed, observable layer over plan data. Each getter returns an IObservable of an app model.
 * Save methods emit Unit, which carries no data and only signals completion. Getters take no plan
 * id; the plan they target is set and read through SetSelectedPlanIid and GetSelectedPlanIid.
 * InvalidateCache covers the whole cache, while the other Invalidate methods each target a single
 * response.
 */
using Shared.Source.GraphQL.AppModels;
using System.Collections.Generic;
using System;
using System.Reactive;

namespace Shared.Source.Api.Veldania
{
  public interface IVeldaniaRepository
  {
    IObservable<ProfileModel.Plan> GetProfileDataObservable();

    IObservable<DashboardModel> GetDashboardDataObservable();

    IObservable<decimal?> GetRateOfReturnObservable();

    /// <summary>
    /// The full and partial history getters share an element type and differ only in how much
    /// history they return.
    /// </summary>
    IObservable<List<ActivityHistoryModel.IActivityHistoryEntry>> GetFullActivityHistoryObservable();

    IObservable<List<ActivityHistoryModel.IActivityHistoryEntry>> GetPartialActivityHistoryObservable();

    IObservable<List<InvestmentsModel.IFund>> GetInvestmentsObservable();

    IObservable<VestedBalanceModel> GetVestedBalanceObservable();

    IObservable<SavingsRateModel.Plan> GetSavingsRatesObservable();

    IObservable<RetirementOutlookCardModel.Plan> GetRetirementOutlookCardDataObservable();

    IObservable<RetirementOutlookFullModel.Plan> GetRetirementOutlookFullDataObservable();

    /// <summary>
    /// overrideData defaults to null, which requests the calculation without any overrides.
    /// </summary>
    IObservable<RetirementOutlookCalculationModel> GetRetirementOutlookCalculationObservable(RetirementOutlookOverrides overrideData = null);

    IObservable<FundDetailsModel.IPlanFund> GetFundDetailsObservable(string fundId);

    IObservable<AssetAllocationsModel.Plan> GetAssetAllocations();

    IObservable<SavingsRateConsequencesModel> ValidateSavingsRates(SavingsRateChange changes, decimal balance);

    /// <summary>
    /// Unit carries no value, so subscribers learn only of completion or error.
    /// </summary>
    IObservable<Unit> SaveSavingsRates(SavingsRateChange changes);

    IObservable<Unit> SaveRetirementOutlookData(RetirementOutlookOverrides outlookData);

    IObservable<MinimumVersionModel> GetMinimumSupportedVersion();

    void InvalidateCache();

    void InvalidateDashboardResponse();

    void InvalidateSavingsRates();

    void InvalidateRetirementOutlookCardData();

    void InvalidateRetirementOutlookFullData();

    long GetSelectedPlanIid();

    void SetSelectedPlanIid(long iId);
  }
}
