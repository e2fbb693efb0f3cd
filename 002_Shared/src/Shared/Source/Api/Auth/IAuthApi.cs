/*
 * Asynchronous authentication calls, each returning an AuthResponse, made either with a username
 * and password or with a refresh token.
 */
using Newtonsoft.Json;
using Shared.Source.Api.Support;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Shared.Source.Api.Auth
{
  public interface IAuthApi
  {
    Task<AuthResponse> Login(string username, string password);

    Task<AuthResponse> Refresh(string refreshToken);
  }
}
