/*
 * Holds one refresh token in memory; ClearToken resets it to null.
 */
namespace Shared.Source.Api.Support
{
    public class RefreshTokenStore : IRefreshTokenStore
    {
        public string RefreshToken { get; set; }

        public void ClearToken()
        {
            RefreshToken = null;
        }
    }
}
