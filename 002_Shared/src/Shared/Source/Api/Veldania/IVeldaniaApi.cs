/*
 * Raw API calls that each return an untyped JObject. Most reads are scoped to a plan by its long
 * plan id. The dashboard read is keyed by a build number instead, and the minimum-version read
 * takes no arguments. Savings-rate validation and saving take a SavingsRateChange object rather
 * than a plan id.
 */
using Newtonsoft.Json.Linq;
using Shared.Source.GraphQL.AppModels;
using System.Threading.Tasks;

namespace Shared.Source.Api.Veldania
{
  public interface IVeldaniaApi
  {
    Task<JObject> GetDashboardData(int buildNumber);

    Task<JObject> GetRateOfReturnData(long planIid);

    Task<JObject> GetActivityHistory(long planIid, int days);

    Task<JObject> GetInvestments(long planIid);

    Task<JObject> GetFundDetails(long planIid, string fundId);

    Task<JObject> GetVestedBalance(long planIid);

    Task<JObject> GetSavingsRates(long planIid);

    Task<JObject> GetRetirementOutlookCardData(long planIid);

    Task<JObject> GetRetirementOutlookFullData(long planIid);

    /// <summary>
    /// overrideData defaults to null, so callers may request the calculation without any overrides.
    /// </summary>
    Task<JObject> GetRetirementOutlookCalculationData(long planIid, RetirementOutlookOverrides overrideData = null);

    Task<JObject> GetAssetAllocationData(long planIid);

    /// <summary>
    /// The balance is sent alongside the proposed changes so they can be validated against it.
    /// </summary>
    Task<JObject> ValidateSavingsRateChanges(SavingsRateChange changes, decimal balance);

    Task<JObject> SaveSavingsRateChanges(SavingsRateChange changes);

    /// <summary>
    /// Unlike the optional argument on the calculation read, overrideData here is required.
    /// </summary>
    Task<JObject> SaveRetirementOutlookData(long planIid, RetirementOutlookOverrides overrideData);

    Task<JObject> GetMinimumVersion();
  }
}
