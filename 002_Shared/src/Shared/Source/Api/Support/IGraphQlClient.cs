/*
 * Sends GraphQL query and mutation requests asynchronously; SetAuthorizationHeader takes an access
 * token string to use on those requests.
 */
using GraphQL.Common.Request;
using GraphQL.Common.Response;
using System.Threading.Tasks;

namespace Shared.Source.Api.Support
{
  public interface IGraphQlClient
  {
    void SetAuthorizationHeader(string accessToken);

    Task<GraphQLResponse> SendQueryAsync(GraphQLRequest request);

    Task<GraphQLResponse> SendMutationAsync(GraphQLRequest request);
  }
}
