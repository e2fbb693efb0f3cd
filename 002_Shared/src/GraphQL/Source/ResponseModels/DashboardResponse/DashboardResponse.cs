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
    Default,
    Investments,
    Updatesavingsrate,
    Vestedbalances
  }
}
