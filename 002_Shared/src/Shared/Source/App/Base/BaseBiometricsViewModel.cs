/*
 * Base for view models that run biometric enrollment and biometric login. SetUpBiometrics and
 * LoginWithBiometrics pick a platform-specific localized prompt, call the biometrics controller,
 * and report the outcome through virtual hooks that subclasses override. Both go through
 * TryCatchBiometricsAction, which raises a shared attempt counter before each try and passes the
 * running count to whichever hook fires. The counter goes back to zero only when a subclass calls
 * ResetAttemptCount. Exceptions from the controller never escape: BiometricsException types map to
 * the cancel, invalidated or error hooks, and any other exception reaches the error hook with no
 * type.
 */
namespace Shared.Source.App.Base
{
    using System;
    using System.Threading.Tasks;
    using Biometrics;
    using Platform;
    using Resources.Localization;

    public class BaseBiometricsViewModel
    {
        private readonly IBiometricsController _biometricsController;
        private readonly IPlatformSelector _platform;
        /// <summary>
        /// Counts setup and login attempts together since the last ResetAttemptCount; e.g. two
        /// cancelled logins and then a successful one pass 3 to OnBiometricLoginSuccess.
        /// </summary>
        private int _biometricsAttempts;

        protected BaseBiometricsViewModel(IBiometricsController biometricsController, IPlatformSelector platform)
        {
            _biometricsController = biometricsController;
            _platform = platform;
        }

        protected virtual void OnBiometricSetupSuccess(int attemptsCount)
        { }

        protected virtual void OnBiometricLoginSuccess(int attemptsCount, string token)
        { }

        protected virtual void OnBiometricAuthenticateCancel(int attemptsCount)
        { }

        protected virtual void OnBiometricsInvalidated(int attemptsCount)
        { }

        protected virtual void OnBiometricAuthenticateError(int attemptsCount, BiometricsException.ExceptionType? ex = null)
        { }
        
        protected void ResetAttemptCount()
        {
            _biometricsAttempts = 0;
        }

        protected async Task SetUpBiometrics()
        {
            await TryCatchBiometricsAction(async () =>
            {
                var title = _platform.Select(
                    LocalizedStrings.Android_Biometrics_Enrollment_Title,
                    LocalizedStrings.Ios_Biometrics_Enrollment_Title);

                var message = _platform.Select(
                    LocalizedStrings.Android_Biometrics_Enrollment_Message,
                    LocalizedStrings.Ios_Biometrics_Enrollment_Message);

                await _biometricsController.SetUpBiometrics(title, message);
                // The success hook runs inside the try, so an exception it throws is also caught
                // and reported through OnBiometricAuthenticateError.
                OnBiometricSetupSuccess(_biometricsAttempts);
            });
        }

        protected async Task LoginWithBiometrics()
        {
            // The prompt is resolved before the try wrapper, so an exception here propagates to
            // the caller and does not count as an attempt.
            var message = _platform.Select(
                LocalizedStrings.Android_Biometrics_Login_Subtitle,
                LocalizedStrings.Ios_Biometrics_Login_Subtitle);
            
            await TryCatchBiometricsAction(async () =>
            {
                var refreshToken = await _biometricsController.AuthenticateWithBiometrics(message);
                OnBiometricLoginSuccess(_biometricsAttempts, refreshToken);
            });
        }

        private async Task TryCatchBiometricsAction(Func<Task> biometricsAction)
        {
            // Incremented before the action runs, so the first attempt reports 1 to every hook,
            // including the failure hooks.
            _biometricsAttempts++;

            try
            {
                await biometricsAction.Invoke();
            }
            catch (BiometricsException e)
            {
                switch (e.ErrorType)
                {
                    case BiometricsException.ExceptionType.AuthenticationCancel:
                        OnBiometricAuthenticateCancel(_biometricsAttempts);
                        break;
                    case BiometricsException.ExceptionType.BiometricsInvalidated:
                        OnBiometricsInvalidated(_biometricsAttempts);
                        break;                    
                    // Every other BiometricsException type is passed on to the error hook together
                    // with its type.
                    default:
                        OnBiometricAuthenticateError(_biometricsAttempts, (BiometricsException.ExceptionType)e.ErrorType);
                        break;
                }
            }
            catch (Exception)
            {
                // Exceptions that are not BiometricsException reach the error hook without a type,
                // so the parameter keeps its null default.
                OnBiometricAuthenticateError(_biometricsAttempts);
            }
        }
    }
}
