/*
 * Holds one refresh token string that can be read, replaced or cleared.
 */
namespace Shared.Source.Api.Support
{
  public interface IRefreshTokenStore
  {
    string RefreshToken { get; set; }
    void ClearToken();
  }
}
