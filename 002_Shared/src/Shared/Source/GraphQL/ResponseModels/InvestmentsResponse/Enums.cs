/*
 * Fund type of the investments response, converted through EnumConverter, with the same member
 * names as the fund details FundType.
 */
using Shared.Source.Api.Support;
using Newtonsoft.Json;

namespace Shared.Source.GraphQL.ResponseModels.InvestmentsResponse
{
  [JsonConverter(typeof(EnumConverter))]
  public enum FundType
  {
    Companystock,
    Core,
    Default,
    Model,
    Pendingfund,
    Selfdirectedbrokerage,
    Selfdirectedbrokeragecash,
    Selfdirectedbrokerageinvestment,
    Selfdirectedbrokeragepending,
    Subfund
  }
}
