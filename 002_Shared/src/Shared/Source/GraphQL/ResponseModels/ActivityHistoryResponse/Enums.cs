/*
 * Enums for activity history responses, each read from JSON through the shared EnumConverter. They
 * cover the entry kind, the deferral tax type and the savings rate activity type.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Shared.Source.Api.Support;

namespace Shared.Source.GraphQL.ResponseModels.ActivityHistoryResponse
{
  [SuppressMessage("ReSharper", "InconsistentNaming")]
  [JsonConverter(typeof(EnumConverter))]
  public enum ActivityEntryType
  {
    /// <summary>
    /// Default is member 0, so an ActivityEntryType left unset also reads as Default.
    /// </summary>
    Default,
    Financialactivityentry,
    Savingsrateactivityentry
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum DeferralTaxType
  {
    Aftertax,
    Pretax,
    Roth,
    Unknown
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum SavingsRateActivityType
  {
    Dollartodollar,
    Dollartopercent,
    Percenttodollar,
    Percenttopercent
  }
}
