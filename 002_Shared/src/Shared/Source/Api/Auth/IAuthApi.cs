using Newtonsoft.Json;
using Shared.Source.Api.Support;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Shared.Source.Api.Auth
{
  public enum ErrorTypes
  {
    [Description("invalid_token")]
    InvalidToken,

    [Description("locked_user")]
    LockedUser
  }

  public interface IAuthApi
  {
    Task<AuthResponse> Login(string username, string password);

    Task<AuthResponse> Refresh(string refreshToken);
  }
}
