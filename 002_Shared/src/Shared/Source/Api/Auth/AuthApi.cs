/*
 * Exchanges a username and password, or a refresh token, for tokens by POSTing a form-encoded
 * token request to a configured auth server. Login and Refresh each build their own list of form
 * fields and pass it to the shared MakeApiCall. MakeApiCall sends the request, wraps transport
 * failures, maps 4xx error bodies to AuthException types and deserializes a success body into
 * AuthResponse. Server address, endpoint and client credentials are read once in the constructor
 * and reused on every call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.Source.Api.Support;
using Shared.Source.Config;
using Shared.Source.Util.Extensions;

namespace Shared.Source.Api.Auth
{
    public class AuthApi : BaseApi, IAuthApi
    {

      #region Constants
        // Keys
        private const string KeyGrantType = "grant_type";
        private const string KeyPassword = "password";
        private const string KeyRefreshToken = "refresh_token";
        private const string KeyUsername = "username";
        private const string KeyScope = "scope";
        private const string KeyClientId = "client_id";
        private const string KeyClientSecret = "client_secret";

        // Constant Values
        private const string Password = "password";
        private const string RefreshToken = "refresh_token";
        /// <summary>
        /// Space-separated scopes sent only with the password grant; offline_access is the OpenID
        /// Connect scope that asks the server for a refresh token, which Refresh later needs.
        /// </summary>
        private const string Scope = "openid email EmployeePublicApi offline_access";
      #endregion

        private readonly HttpClient _client;
        private readonly JsonSerializer _serializer;

        private readonly string _baseUrl;
        private readonly string _authEndpoint;
        private readonly string _clientId;
        private readonly string _clientSecret;

        /// <summary>
        /// Config values are captured here without checks, so later config changes are not seen by
        /// this instance.
        /// </summary>
        public AuthApi(HttpClient client, JsonSerializer serializer, IAppConfiguration config)
        {
            _client = client;
            _serializer = serializer;
            
            _baseUrl = config["SecureAuthServerUrl"];
            _authEndpoint = config["SecureAuthTokenEndpoint"];
            _clientId = config["SecureAuthClientId"];
            _clientSecret = config["SecureAuthClientSecret"];
        }
        
        /// <summary>
        /// Throws AuthException when the server rejects the login, and NetworkException or the
        /// wrapped cancellation for other failures.
        /// </summary>
        public async Task<AuthResponse> Login(string username, string password)
        {
            var body = GetAuthenticateRequestBody(username, password);
            return await MakeApiCall(body);
        }

        /// <summary>
        /// Takes the same path as Login; an "invalid_token" error body comes back as
        /// AuthException.InvalidRefreshToken.
        /// </summary>
        public async Task<AuthResponse> Refresh(string refreshToken)
        {
            var body = GetRefreshRequestBody(refreshToken);
            return await MakeApiCall(body);
        }

        private async Task<AuthResponse> MakeApiCall(List<KeyValuePair<string, string>> body)
        {

            // The URL joins the two config values with one slash, so a base URL that already ends
            // in "/" gives a doubled slash.
            var request = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "/" + _authEndpoint)
            {
                Content = new FormUrlEncodedContent(body)
            };
            
            HttpResponseMessage response;
            try
            {
                // Cancellation, including HttpClient timeouts, which surface as
                // TaskCanceledException, is caught before the general handler so it is wrapped
                // separately; every other send failure goes through the network wrapper.
                response = await _client.SendAsync(request);

            }
            catch (OperationCanceledException e)
            {
                throw WrapOperationCanceledException(e);
            }
            catch (Exception e)
            {
                throw WrapNetworkException(e);
            }

            if (!response.IsSuccessStatusCode)
            {
                var code = (int) response.StatusCode;
                // If it's not in the 4xx family, something weird went wrong
                if (code < 400 || code > 499)
                {
                    // For example, a 500 or 503 reaches this branch and becomes
                    // NetworkException.ServerTimeout whatever its real cause.
                    throw new NetworkException("Error", NetworkException.ExceptionType.ServerTimeout);
                }
                
                // all auth errors come back with 400 codes in this API. so try parsing body for the correct error code.
                var exceptionType = AuthException.ExceptionType.InvalidUsernameOrPassword;
                // The type stays InvalidUsernameOrPassword unless the body's error field matches a
                // known description, so values such as invalid_grant or server_error keep that
                // default.
                var errorResultStream = await response.Content.ReadAsStreamAsync();
                var errorStreamReader = new System.IO.StreamReader(errorResultStream);
                var errorJsonReader = new JsonTextReader(errorStreamReader);
                var errorResult = _serializer.Deserialize<AuthErrorResponse>(errorJsonReader);
                // Deserialize yields null for an empty body, which gives a message such as "400:No
                // Response Body".
                if (errorResult == null) throw new AuthException($"{code}:No Response Body", exceptionType);
                // Matched against the Description text of ErrorTypes; both checks can't match,
                // because Error holds a single string.
                if (errorResult.Error == ErrorTypes.InvalidToken.GetDescription())
                {
                    exceptionType = AuthException.ExceptionType.InvalidRefreshToken;
                }
                if (errorResult.Error == ErrorTypes.LockedUser.GetDescription())
                {
                    exceptionType = AuthException.ExceptionType.AccountLocked;
                }
                // The message is prefixed with the status code, e.g. "400:" followed by the
                // server's error_description.
                throw new AuthException($"{code}:{errorResult.ErrorDescription}", exceptionType);
            }

            var resultStream = await response.Content.ReadAsStreamAsync();
            var streamReader = new System.IO.StreamReader(resultStream);
            var jsonReader = new JsonTextReader(streamReader);
            // An empty success body deserializes to null rather than throwing, so callers can
            // receive null.
            return _serializer.Deserialize<AuthResponse>(jsonReader);
        }

        /// <summary>
        /// Six fields: the password grant type, the user's credentials, the fixed scope and the
        /// client credentials.
        /// </summary>
        private List<KeyValuePair<string, string>> GetAuthenticateRequestBody(string username, string password)
        {
            return new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>(KeyGrantType, Password),
                new KeyValuePair<string, string>(KeyUsername, username),
                new KeyValuePair<string, string>(KeyPassword, password),
                new KeyValuePair<string, string>(KeyScope, Scope),
                new KeyValuePair<string, string>(KeyClientId, _clientId),
                new KeyValuePair<string, string>(KeyClientSecret, _clientSecret),
            };
        }

        /// <summary>
        /// Four fields; unlike the login body there is no username, password or scope.
        /// </summary>
        private List<KeyValuePair<string, string>> GetRefreshRequestBody(string refreshToken)
        {
            return new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>(KeyGrantType, RefreshToken),
                new KeyValuePair<string, string>(KeyRefreshToken, refreshToken),
                new KeyValuePair<string, string>(KeyClientId, _clientId),
                new KeyValuePair<string, string>(KeyClientSecret, _clientSecret),
            };
        }
    }
}
