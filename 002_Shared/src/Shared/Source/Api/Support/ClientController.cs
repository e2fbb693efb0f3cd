/*
 * Holds one GraphQL client and sets or clears the access token it sends. A null AuthenticationData
 * is passed on as a null token, the same as ClearAuthorization.
 */
using GraphQL.Client.Http;
using Shared.Source.Api.Auth;

namespace Shared.Source.Api.Support
{
    public class ClientController : IClientController
    {
        private readonly IGraphQlClient _graphQlClient;
        public IGraphQlClient GraphQlClient => _graphQlClient;

        public ClientController(IGraphQlClient client)
        {
            _graphQlClient = client;
        }

        public void SetAuthorization(AuthenticationData auth)
        {
            _graphQlClient.SetAuthorizationHeader(auth?.AccessToken);
        }
        
        public void ClearAuthorization()
        {
            _graphQlClient.SetAuthorizationHeader(null);
        }
    }
}
