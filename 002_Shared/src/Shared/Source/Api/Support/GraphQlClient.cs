/*
 * Wraps GraphQLHttpClient, forwarding queries and mutations unchanged. It sets a Bearer
 * Authorization header on the client's default headers, so the token applies to every later
 * request made through the same instance.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;
using GraphQL.Client.Http;
using GraphQL.Common.Request;
using GraphQL.Common.Response;

namespace Shared.Source.Api.Support
{
    public class GraphQlClient : IGraphQlClient
    {
        private readonly GraphQLHttpClient _client;
        public GraphQlClient(GraphQLHttpClient client)
        {
             _client = client;
        }
        
        public void SetAuthorizationHeader(string accessToken)
        {
            // Assigning the property replaces any earlier Authorization value rather than adding a
            // second one.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }
        
        public Task<GraphQLResponse> SendQueryAsync(GraphQLRequest request)
        {
            return _client.SendQueryAsync(request);
        }
        
        public Task<GraphQLResponse> SendMutationAsync(GraphQLRequest request)
        {
            return _client.SendMutationAsync(request);
        }
    }
}
