// Replacement for GraphQL.Client 1.x (not served here): the parsed reply and its errors.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GraphQL.Common.Response
{
    public class GraphQLResponse
    {
        public JObject Data { get; set; }

        public GraphQLError[] Errors { get; set; }
    }

    public class GraphQLError
    {
        public string Message { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalEntries { get; set; }
    }
}
