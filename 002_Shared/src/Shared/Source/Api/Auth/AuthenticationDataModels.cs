/*
 * JSON shapes for the token endpoint: AuthResponse for a success body and AuthErrorResponse for a
 * 4xx body, with JsonProperty mapping the snake_case wire names.
 */
using Newtonsoft.Json;

namespace Shared.Source.Api.Auth
{
    public class AuthResponse
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }
        [JsonProperty(PropertyName = "id_token")]
        public string IdToken { get; set; }
        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }
        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }
        /// <summary>
        /// Held as a string, so the lifetime must be parsed before any arithmetic.
        /// </summary>
        [JsonProperty(PropertyName = "expires_in")]
        public string ExpiresIn { get; set; }

    }

    public class AuthErrorResponse
    {
        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }
        [JsonProperty(PropertyName = "error_description")]
        public string ErrorDescription { get; set; }
    }
}
