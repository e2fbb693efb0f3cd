/*
 * Owns the signed-in session: login and refresh install the access token on the client controller
 * and keep the refresh token in the store, ExecuteWithRefreshAndRetry turns one NotAuthenticated
 * failure into a refresh and a single retry, and Logout clears credentials and announces a reason.
 * AppDidBackground must precede AppDidForeground so time away can be checked against the timeout
 * and biometrics revalidated. Logout reasons go through a replayed, synchronized subject.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Autofac;
using Shared.Source.Api.Auth;
using Shared.Source.Api.Support;
using Shared.Source.Biometrics;
using Shared.Source.Platform;
using Shared.Source.Util;
using AuthException = Shared.Source.Api.Auth.AuthException;

namespace Shared.Source.Session
{
    public class UserAccessController : IUserAccessController
    {
        private string _userName;
        /// <summary>
        /// In-memory choice read by LoginAsync; it can differ from the persisted setting that the
        /// ShouldRememberUserName getter returns.
        /// </summary>
        private bool _shouldRemember;
        private readonly ISubject<LogoutReason> _userHasBeenLoggedOutEvent;

        public bool ShouldRememberUserName {
            get => _settings.GetBool(RememberMeSettingsKey);
            set => SetShouldRememberUsername(value);
        }
        public string UserName => _userName;
        public IObservable<LogoutReason> UserHasBeenLoggedOutEvent => _userHasBeenLoggedOutEvent;

        private DateTime _lastBackgroundTimestamp;
        private readonly TimeSpan _backgroundTimeout;

        public const string RefreshTokenSecureStoreKey = "RefreshTokenSecureStoreKey";
        private const int DefaultBackgroundTimeoutMinutes = 15;
        private const string RememberMeSettingsKey = "RememberMeSettingsKey";
        public const string UsernameSecureStoreKey = "UsernameSecureStoreKey";

        private readonly ISecureStore _secureStore;
        private readonly IRefreshTokenStore _refreshTokenStore;
        private readonly IClientController _clientController;
        private readonly IAuthApi _auth;
        private readonly ISettingsStore _settings;
        private readonly IBiometricsController _biometricsController;

        public UserAccessController(
            IAuthApi authApi,
            ISecureStore secureStore,
            IRefreshTokenStore refreshTokenStore,
            IClientController clientController,
            ISettingsStore settingsStore,
            IBiometricsController biometricsController,
            TimeSpan? backgroundTimeout = null
        )
        {
            _auth = authApi;
            _secureStore = secureStore;
            _refreshTokenStore = refreshTokenStore;
            _clientController = clientController;
            _settings = settingsStore;
            _biometricsController = biometricsController;
            _backgroundTimeout = backgroundTimeout ?? TimeSpan.FromMinutes(DefaultBackgroundTimeoutMinutes);
            _shouldRemember = _settings.GetBool(RememberMeSettingsKey);

            // Replaying one value lets a subscriber that attaches after a logout still learn its
            // reason; Synchronize serializes OnNext calls made from different threads.
            var logoutReasonSubject = new ReplaySubject<LogoutReason>(1);
            _userHasBeenLoggedOutEvent = Subject.Synchronize(logoutReasonSubject);
        }

        public IObservable<Unit> Login(string username, string password)
        {
            // LoginAsync starts as soon as Login is called, not on subscription; ToObservable then
            // reports its completion or failure.
            return LoginAsync(username, password).ToObservable();
        }

        public void Logout(LogoutReason logoutReason = LogoutReason.Default)
        {
            _clientController.ClearAuthorization();
            _refreshTokenStore.ClearToken();
            _userHasBeenLoggedOutEvent.OnNext(logoutReason);
            // Only a refresh error or invalidated biometrics also discards the biometrics-locked
            // refresh token; an ordinary logout or timeout leaves it stored.
            if (logoutReason != LogoutReason.RefreshError && logoutReason != LogoutReason.BiometricsInvalidated) return;

            _secureStore.RemoveString(RefreshTokenSecureStoreKey);
            _biometricsController.HasSavedSecureData = false;
        }

        public void ClearRefreshErrorEvent()
        {
            // Pushing Default replaces the replayed value, so a later subscriber no longer sees an
            // earlier RefreshError.
            _userHasBeenLoggedOutEvent.OnNext(LogoutReason.Default);
        }

        public IObservable<Unit> Refresh(string refreshToken)
        {
            // FromAsync defers the work, so each subscription runs its own refresh request.
            return Observable.FromAsync(() => RefreshAsync(refreshToken)).Take(1);
        }

        public void AppDidBackground()
        {
            _lastBackgroundTimestamp = DateTime.Now;
        }

        public void AppDidForeground()
        {
            if (_lastBackgroundTimestamp == default(DateTime)) return;
            // Biometrics are checked before the timeout, so both can fire and Logout may run
            // twice, first with BiometricsInvalidated and then with Default.
            var isBiometricsValid = _biometricsController.ValidateBiometricsState();
            if (!isBiometricsValid)
            {
                Logout(LogoutReason.BiometricsInvalidated);
            }

            var now = DateTime.Now;
            var backgroundedTime = now - _lastBackgroundTimestamp;
            _lastBackgroundTimestamp = default(DateTime);

            // Strictly greater: with the default 15 minutes, 20 minutes away logs out, while
            // exactly 15 does not.
            if (backgroundedTime > _backgroundTimeout)
            {
                Logout();
            }
        }

        public IObservable<T> ExecuteWithRefreshAndRetry<T>(Func<Task<T>> method)
        {
            return Observable.FromAsync(method).Catch<T, AuthException>(exception => RefreshAndRetryTask(exception, method));
        }

        public void SetShouldRememberUsername(bool shouldRemember)
        {
            _shouldRemember = shouldRemember;

            // Choosing true only sets the field, and the setting is written by the next successful
            // login; choosing false forgets the stored username and persists false at once.
            if (_shouldRemember) return;
            _secureStore.RemoveString(UsernameSecureStoreKey);
            _settings.SetBool(RememberMeSettingsKey, _shouldRemember);
        }

        private async Task LoginAsync(string username, string password)
        {
            var result = await _auth.Login(username, password);
            // Tokens are set directly here rather than through SaveTokens, so within this class
            // only a refresh writes the biometrics-locked copy of the refresh token.
            _refreshTokenStore.RefreshToken = result.RefreshToken;
            _clientController.SetAuthorization(new AuthenticationData { AccessToken = result.AccessToken });
            GetUsernameFromAuthResponse(result);
            if (_shouldRemember)
            {
                _secureStore.SetString(UsernameSecureStoreKey, username);
                _settings.SetBool(RememberMeSettingsKey, _shouldRemember);
            }
        }

        private async Task RefreshAsync(string refreshToken)
        {
            try
            {
                var response = await _auth.Refresh(refreshToken);
                GetUsernameFromAuthResponse(response);
                SaveTokens(response);
            }
            catch (AuthException authException)
            {
                // Only an invalid refresh token forces a logout; every AuthException is rethrown
                // so callers still see the failure.
                if (authException.ErrorType is AuthException.ExceptionType.InvalidRefreshToken)
                {
                    Logout(LogoutReason.RefreshError);
                }
                throw;
            }
        }

        private void SaveTokens(AuthResponse response)
        {
            _refreshTokenStore.RefreshToken = response.RefreshToken;
            _clientController.SetAuthorization(new AuthenticationData { AccessToken = response.AccessToken });

            // With biometrics enabled by the user, the refresh token is also stored behind a
            // biometric lock, and HasSavedSecureData records that this copy exists.
            if (_biometricsController.BiometricsFlags.HasFlag(BiometricsFlags.UserEnabled))
            {
                _secureStore.SetStringWithBiometricsLock(RefreshTokenSecureStoreKey, response.RefreshToken);
                _biometricsController.HasSavedSecureData = true;
            }
        }

        private void GetUsernameFromAuthResponse(AuthResponse response)
        {
            var token = response.AccessToken;
            var handler = new JwtSecurityTokenHandler();
            // ReadToken only parses the token without validating it; if the result is not a
            // JwtSecurityToken, the as cast and ?. leave the user name null.
            var jsonToken = handler.ReadToken(token);
            var decodedToken = jsonToken as JwtSecurityToken;
            _userName = decodedToken?.Subject;
        }

        private IObservable<T> RefreshAndRetryTask<T>(BaseException e, Func<Task<T>> task)
        {
            // Read as (ErrorType is NotAuthenticated) == false; any other error type is rethrown,
            // and the Catch operator passes that on as the observable's error.
            if (e.ErrorType is AuthException.ExceptionType.NotAuthenticated == false) throw e;
            return RefreshTokenAndRetryTaskAsync(task).ToObservable();
        }
        private async Task<T> RefreshTokenAndRetryTaskAsync<T>(Func<Task<T>> task)
        {
            // Refreshes with the stored refresh token, then calls the task exactly once more; if
            // the refresh throws, the task is not retried, and a second failure is not caught
            // again.
            await RefreshAsync(_refreshTokenStore.RefreshToken);
            return await task();
        }
    }
}
