/*
 * Error kinds of the savings-rate validate response, converted through EnumConverter with no extra
 * argument.
 */
using Shared.Source.Api.Support;
using Newtonsoft.Json;

namespace Shared.Source.GraphQL.ResponseModels.SavingsRateValidateDataResponse
{
  [JsonConverter(typeof(EnumConverter))]
  public enum ValidateSetDeferralsErrorType
  {
    Requestdatainvalid,
    Requestnotallowed,
    Systemerror
  }
}
