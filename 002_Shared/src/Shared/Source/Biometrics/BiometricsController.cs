/*
 * Keeps the biometric-login state as a set of BiometricsFlags in a BehaviorSubject and saves the
 * user-choice flags to settings whenever they change. Platform-specific work is left to subclasses
 * through three abstract hooks. Setup runs the platform setup, stores the current refresh token in
 * the secure store behind a biometric lock, and marks the user as enabled. Authentication
 * delegates to the platform and drops the enabled flag when the platform reports invalidation.
 * Validation copies the platform's hardware report into the flags.
 */
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Shared.Source.Api.Support;
using Shared.Source.Platform;
using Shared.Source.Session;
using Shared.Resources.Localization;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.Biometrics
{
    public abstract class BiometricsControllerBase : IBiometricsController
    {
        private readonly IRefreshTokenStore _refreshTokenStore;
        private readonly ISettingsStore _settings;
        protected readonly ISecureStore SecureStore;

        /// <summary>
        /// If this throws, SetUpBiometrics stops before it touches the secure store or the flags.
        /// </summary>
        protected abstract Task SetUpPlatformBiometrics(string promptTitle, string promptMessage);

        protected abstract Task<string> AuthenticateWithPlatformBiometrics(string promptMessage);

        protected abstract BiometricsHardwareState ValidatePlatformBiometricsState();

        protected static string CancelButtonTitle => LocalizedStrings.Cancel;

        /// <summary>
        /// These are the settings keys for the three persisted flags; renaming any of them leaves
        /// values saved under the old key unread.
        /// </summary>
        private const string UserHasDeclinedBiometrics = @"user_has_declined_biometrics";
        private const string IsEnabledKey = "is_enabled";
        private const string HasSavedSecureDataKey = "HasSavedSecureDataKey";
        /// <summary>
        /// Every write goes through OnNext, so each assignment to BiometricsFlags both notifies
        /// observers and, through the constructor's subscription, rewrites the persisted settings.
        /// </summary>
        private readonly BehaviorSubject<BiometricsFlags> _biometricsStateSubject;

        public BiometricsFlags BiometricsFlags
        {
            get => _biometricsStateSubject.Value;
            private set => _biometricsStateSubject.OnNext(value);
        }

        /// <summary>
        /// A BehaviorSubject gives each new subscriber the current flags immediately, then every
        /// later change.
        /// </summary>
        public IObservable<BiometricsFlags> BiometricsStateObservable => _biometricsStateSubject;

        /// <summary>
        /// This is a write-only switch for UserSavedSecureData; setting it leaves every other flag
        /// as it was.
        /// </summary>
        public bool HasSavedSecureData
        {
            set => BiometricsFlags =
                value
                    ? BiometricsStateExtensions.AddingFlags(BiometricsFlags, BiometricsFlags.UserSavedSecureData)
                    : BiometricsStateExtensions.RemovingFlags(BiometricsFlags, BiometricsFlags.UserSavedSecureData)
                ;
        }

        protected BiometricsControllerBase(
            IRefreshTokenStore refreshTokenStore,
            ISettingsStore settingsStore,
            ISecureStore secureStore
        )
        {
            _refreshTokenStore = refreshTokenStore;
            _settings = settingsStore;
            SecureStore = secureStore;

            // Load the persisted biometrics state and create our BehaviorSubject with it.
            bool isEnabledPersistedValue = _settings.GetBool(IsEnabledKey);
            bool userHasDeclinedPersistedValue = _settings.GetBool(UserHasDeclinedBiometrics);
            bool hasSavedSecureDataValue = _settings.GetBool(HasSavedSecureDataKey);

            // Only the user-choice flags are restored here; HardwareExists, HardwareAvailable and
            // HardwareEnrolled start cleared until ValidateBiometricsState sets them.
            BiometricsFlags startingFlags = BiometricsFlags.None;
            if (isEnabledPersistedValue)
            {
                startingFlags = startingFlags.AddingFlags(BiometricsFlags.UserEnabled);
            }

            if (userHasDeclinedPersistedValue)
            {
                startingFlags = startingFlags.AddingFlags(BiometricsFlags.UserDeclinedEnrollment);
            }

            if (hasSavedSecureDataValue)
            {
                startingFlags = startingFlags.AddingFlags(BiometricsFlags.UserSavedSecureData);
            }

            _biometricsStateSubject = new BehaviorSubject<BiometricsFlags>(startingFlags);
            // The subscription is made after the subject exists, so each later flag change reaches
            // OnBiometricsStateChange.
            _biometricsStateSubject.SafeSubscribe(OnBiometricsStateChange);
        }

        public async Task SetUpBiometrics(string promptTitle, string promptMessage)
        {
            // Platform setup runs first; if it throws, no token is stored and no flags change.
            await SetUpPlatformBiometrics(promptTitle, promptMessage);

            var refreshToken = _refreshTokenStore.RefreshToken;
            if (refreshToken != null)
            {
                // The token is stored under the key that UserAccessController defines, locked
                // behind biometrics.
                SecureStore.SetStringWithBiometricsLock(
                    UserAccessController.RefreshTokenSecureStoreKey,
                    refreshToken
                );

                // Enabling and clearing the declined choice are two separate assignments, so
                // observers and settings see two successive states.
                BiometricsFlags = BiometricsStateExtensions.AddingFlags(
                    BiometricsFlags,
                    BiometricsFlags.UserSavedSecureData, BiometricsFlags.UserEnabled
                );
                BiometricsFlags = BiometricsStateExtensions.RemovingFlags(
                    BiometricsFlags,
                    BiometricsFlags.UserDeclinedEnrollment
                );
            }
            else
            {
                // A missing refresh token is reported as type Other, after the platform setup has
                // already run.
                throw new BiometricsException(
                    BiometricsException.ExceptionType.Other, null, @"Expected non-null refresh token."
                );
            }
        }

        public async Task<string> AuthenticateWithBiometrics(string promptMessage)
        {
            try
            {
                return await AuthenticateWithPlatformBiometrics(promptMessage);
            }
            catch (BiometricsException exception)
            {
                // Only BiometricsInvalidated changes state, by clearing UserEnabled while
                // UserSavedSecureData stays set; other error types and other exception classes
                // pass through unchanged.
                switch (exception.ErrorType)
                {
                    case BiometricsException.ExceptionType.BiometricsInvalidated:
                        BiometricsFlags = BiometricsStateExtensions.RemovingFlags(BiometricsFlags, BiometricsFlags.UserEnabled);
                        break;
                }

                // A bare throw rethrows the original exception with its stack trace, so callers
                // still see the platform's error type.
                throw;
            }
        }

        /// <summary>
        /// Records the user's refusal and turns biometrics off. UserSavedSecureData is kept and
        /// nothing is removed from the secure store. After this, UserCanSetUp returns false.
        /// </summary>
        public void DisableBiometrics()
        {
            BiometricsFlags = BiometricsStateExtensions.AddingFlags(BiometricsFlags,
                BiometricsFlags.UserDeclinedEnrollment);
            BiometricsFlags = BiometricsStateExtensions.RemovingFlags(BiometricsFlags, BiometricsFlags.UserEnabled);
        }

        public bool ValidateBiometricsState()
        {
            BiometricsHardwareState platformState = ValidatePlatformBiometricsState();

            // This is read before any update, so the result reflects the state before the hardware
            // report is applied.
            bool biometricsPreviouslyEnabled = BiometricsFlags.HasFlag(BiometricsFlags.UserEnabled);

            // Each hardware bit mirrors the platform report, and each of the three assignments
            // publishes separately.
            BiometricsFlags = platformState.HardwareExists ?
                BiometricsStateExtensions.AddingFlags(BiometricsFlags, BiometricsFlags.HardwareExists) :
                BiometricsStateExtensions.RemovingFlags(BiometricsFlags, BiometricsFlags.HardwareExists)
                ;

            BiometricsFlags = platformState.HardwareAvailable ?
                BiometricsStateExtensions.AddingFlags(BiometricsFlags, BiometricsFlags.HardwareAvailable) :
                BiometricsStateExtensions.RemovingFlags(BiometricsFlags, BiometricsFlags.HardwareAvailable)
                ;

            BiometricsFlags = platformState.HardwareEnrolled ?
                BiometricsStateExtensions.AddingFlags(BiometricsFlags, BiometricsFlags.HardwareEnrolled) :
                BiometricsStateExtensions.RemovingFlags(BiometricsFlags, BiometricsFlags.HardwareEnrolled)
                ;

            // IF BIOMETRICS ARE REMOVED
            if (!(platformState.HardwareExists && platformState.HardwareAvailable && platformState.HardwareEnrolled))
            {
                //  DISABLE BIOMETRICS
                BiometricsFlags = BiometricsStateExtensions.RemovingFlags(BiometricsFlags, BiometricsFlags.UserEnabled);
            }

            // Returns false only when biometrics were enabled before this call and the platform
            // reports an invalid hardware state. Example: if the user was enabled and enrollment
            // was removed, UserEnabled is cleared above and the result is HardwareStateIsValid. If
            // the user was not enabled before, the result is true regardless of the hardware.
            return !biometricsPreviouslyEnabled || platformState.HardwareStateIsValid;
        }

        /// <summary>
        /// Persists exactly the three user-choice flags; hardware flags are never written to
        /// settings.
        /// </summary>
        private void OnBiometricsStateChange(BiometricsFlags biometricsFlags)
        {
            _settings.SetBool(IsEnabledKey, biometricsFlags.HasFlag(BiometricsFlags.UserEnabled));
            _settings.SetBool(UserHasDeclinedBiometrics,
                biometricsFlags.HasFlag(BiometricsFlags.UserDeclinedEnrollment));

            _settings.SetBool(HasSavedSecureDataKey, biometricsFlags.HasFlag(BiometricsFlags.UserSavedSecureData));
        }
    }

    /// <summary>
    /// Carries an ExceptionType so callers can branch on the kind of failure; the constructor
    /// passes message, type and cause to BaseException in that order.
    /// </summary>
    public class BiometricsException : BaseException
    {
        public enum ExceptionType
        {
            //The user cancelled the authentication.
            AuthenticationCancel,

            //The authentication was not recognized by the system.
            AuthenticationFailure,

            //The authentication cannot be completed at this time.
            AuthenticationError,

            //The authentication has been invalidated.
            BiometricsInvalidated,

            //Biometric hardware is not available.
            HardwareNotAvailable,

            //Exceeded max attempts and will be unavailable for some time.
            TooManyAttemptsTemporary,

            //Exceeded max attempts and will be unavailable until the device is
            //unlocked with its regular authentication credentials.
            TooManyAttemptsPermanent,

            //Could not complete biometric authentication for some other reason.
            Other
        };

        public BiometricsException(ExceptionType errorType, Exception cause = null, string message = null)
            : base(message, errorType, cause)
        {
        }
    }

    public static class BiometricsStateExtensions
    {
        /// <summary>
        /// True only when UserCanEnable is set and UserDeclinedEnrollment is not. For example,
        /// after DisableBiometrics this is false even if UserCanEnable is still set.
        /// </summary>
        public static bool UserCanSetUp(this BiometricsFlags biometricsFlags)
        {
            return biometricsFlags.HasFlag(BiometricsFlags.UserCanEnable) &&
                   !biometricsFlags.HasFlag(BiometricsFlags.UserDeclinedEnrollment);
        }

        /// <summary>
        /// ORs each given flag into a copy, so flags that are already set stay set and an empty
        /// list returns the input unchanged. Example: None plus UserSavedSecureData and UserEnabled
        /// gives both bits set.
        /// </summary>
        public static BiometricsFlags AddingFlags(this BiometricsFlags biometricsFlags, params BiometricsFlags[] flags)
        {
            var updatedFlags = biometricsFlags;
            foreach (var flag in flags)
                updatedFlags |= flag;

            return updatedFlags;
        }

        /// <summary>
        /// Clears each given flag with AND NOT; removing a flag that is not set changes nothing.
        /// The caller must assign the result, because the enum value passed in is not modified.
        /// </summary>
        public static BiometricsFlags RemovingFlags(this BiometricsFlags biometricsFlags, params BiometricsFlags[] flags)
        {
            var updatedFlags = biometricsFlags;
            foreach (var flag in flags)
                updatedFlags = updatedFlags & ~flag;

            return updatedFlags;
        }
    }
}
