// Replacement for GraphQL.Client 1.x (not served here): POSTs {query, variables} as JSON and parses the reply.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GraphQL.Common.Request;
using GraphQL.Common.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GraphQL.Client.Http
{
    public class GraphQLHttpClient
    {
        private static readonly JsonSerializerSettings SerializerSettings =
            new JsonSerializerSettings {ContractResolver = new CamelCasePropertyNamesContractResolver()};

        private readonly HttpClient _httpClient = new HttpClient();
        private readonly Uri _endPoint;

        public GraphQLHttpClient(string endPoint)
        {
            _endPoint = new Uri(endPoint);
        }

        public HttpRequestHeaders DefaultRequestHeaders => _httpClient.DefaultRequestHeaders;

        public Task<GraphQLResponse> SendQueryAsync(GraphQLRequest request)
        {
            return SendAsync(request);
        }

        public Task<GraphQLResponse> SendMutationAsync(GraphQLRequest request)
        {
            return SendAsync(request);
        }

        private async Task<GraphQLResponse> SendAsync(GraphQLRequest request)
        {
            var body = JsonConvert.SerializeObject(new {query = request.Query, variables = request.Variables}, SerializerSettings);
            using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
            using (var response = await _httpClient.PostAsync(_endPoint, content))
            {
                var text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode && !text.TrimStart().StartsWith("{"))
                {
                    throw new GraphQLHttpException(response);
                }
                return JsonConvert.DeserializeObject<GraphQLResponse>(text);
            }
        }
    }

    public class GraphQLHttpException : Exception
    {
        public GraphQLHttpException(HttpResponseMessage httpResponseMessage)
            : base($"Unexpected {nameof(HttpResponseMessage)} with code: {httpResponseMessage.StatusCode}")
        {
        }
    }
}
