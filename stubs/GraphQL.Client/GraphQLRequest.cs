// Replacement for GraphQL.Client 1.x (not served here): the request the app sends.
namespace GraphQL.Common.Request
{
    public class GraphQLRequest
    {
        public string Query { get; set; }

        public object Variables { get; set; }
    }
}
