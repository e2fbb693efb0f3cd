/*
 * Enums for dashboard responses, converted through EnumConverter: account status, app features,
 * card kinds, deferral tax type and brand identifiers.
 */
using Shared.Source.Api.Support;
using Newtonsoft.Json;

namespace Shared.Source.GraphQL.ResponseModels.DashboardResponse
{
  [JsonConverter(typeof(EnumConverter))]
  public enum AccountStatus
  {
    Active,
    Terminated
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum AppFeatureEnum
  {
    /// <summary>
    /// Default is member 0, so an unset AppFeatureEnum reads as Default rather than as a real
    /// feature.
    /// </summary>
    Default,
    Investments,
    Updatesavingsrate,
    Vestedbalances
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum DashboardCardEnum
  {
    Balance,
    Disclosure,
    Financialliteracycontent,
    Rateofreturn,
    Recentactivity,
    Retirementoutlook,
    Savingsrate
  }

  /// <summary>
  /// This has the same four members as the activity history DeferralTaxType but is a separate type,
  /// so values must be mapped explicitly between them.
  /// </summary>
  [JsonConverter(typeof(EnumConverter))]
  public enum DeferralTaxType
  {
    Aftertax,
    Pretax,
    Roth,
    Unknown
  }

  /// <summary>
  /// No member has an explicit value, so numbering follows position: the first is 0 and the last of
  /// the 22 is 21. Inserting a member shifts every later number.
  /// </summary>
  [JsonConverter(typeof(EnumConverter))]
  public enum BrandIdentifier
  {
    EmployeeMobile,
    PritaTra401K,
    Rplink,
    Ml,
    SolveLio,
    Mutual,
    BralenoSachs,
    Alletro,
    Fisher,
    Synergy,
    Vanguard,
    Central_1st_Financial,
    Valvolix_Mutual_Group,
    Insurance_Center,
    Norvino_1st_Financial,
    Valvolix_Family_Insurance,
    Selvonia_Valley_Insurance,
    Mid_Coast,
    JALVAREX,
    Bravivo_Federal,
    AlmeVio_Federal,
    Insurance_Pros
  }
}
