namespace Shared.Source.Api.Auth
{
    /// <summary>
    /// Stores the tokens we might need from the SecureAuth GetToken endpoint.
    /// </summary>
    public class AuthenticationData
    {
        /// <summary>
        /// Null means no token is held. Both start null until set.
        /// </summary>
        public string AccessToken { get; set; } = null;
        public string RefreshToken { get; set; } = null;
    }
}
