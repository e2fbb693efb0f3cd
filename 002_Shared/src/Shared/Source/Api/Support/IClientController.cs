/*
 * Exposes a GraphQL client and lets callers set or clear its authorization from authentication
 * data.
 */
using Shared.Source.Api.Auth;

namespace Shared.Source.Api.Support
{
  public interface IClientController
  {
    IGraphQlClient GraphQlClient { get; }
    void SetAuthorization(AuthenticationData auth);
    void ClearAuthorization();
  }
}
