/*
 * Enums for the deferral type and deferral tax type fields of the savings-rate response, each
 * using EnumConverter.
 */
using Shared.Source.Api.Support;
using Newtonsoft.Json;

namespace Shared.Source.GraphQL.ResponseModels.SavingsRateResponse
{
  [JsonConverter(typeof(EnumConverter))]
  public enum DeferralType
  {
    Dollar,
    Percent
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum DeferralTaxType
  {
    Aftertax,
    Pretax,
    Roth,
    Unknown
  }
}
