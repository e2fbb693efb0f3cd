/*
 * Vesting status values of the vested balance response, read through EnumConverter.
 */
using Shared.Source.Api.Support;
using Newtonsoft.Json;

namespace Shared.Source.GraphQL.ResponseModels.VestedBalanceResponse
{
  [JsonConverter(typeof(EnumConverter))]
  public enum VestingStatusType
  {
    Fullyvested,
    Notvested,
    Partiallyvested,
    Unknown
  }
}
