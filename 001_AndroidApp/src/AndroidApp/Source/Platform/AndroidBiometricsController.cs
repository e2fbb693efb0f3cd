/*
 * Backs the shared biometrics logic with AndroidX BiometricPrompt and AndroidSecureStore. Setup
 * shows a plain prompt. Authentication first fetches a locked cipher, shows a prompt bound to it,
 * and uses the cipher the prompt unlocks to decrypt the stored refresh token. BiometricsCallback
 * turns the prompt's callbacks into the result of a TaskCompletionSource, so each prompt can be
 * awaited. ValidatePlatformBiometricsState compares BiometricManager's report with the stored
 * flags and probes the locked cipher to decide whether the saved setup still holds.
 */
using System;
using System.Threading.Tasks;
using AndroidX.Biometric;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using Java.Security;
using Javax.Crypto;
using Shared.Source.Api.Support;
using Shared.Source.Biometrics;
using Shared.Source.Platform;
using Shared.Source.Session;
using Xamarin.Essentials;

namespace AndroidApp.Source.Platform;

public sealed class AndroidBiometricsController : BiometricsControllerBase
{
    private readonly BiometricManager _manager;
    /// <summary>
    /// Must be set through SetFragmentActivityProvider before either prompt method runs, because
    /// both dereference it.
    /// </summary>
    [Weak] private IFragmentActivityProvider _fragmentActivityProvider;

    public AndroidBiometricsController(BiometricManager manager, IRefreshTokenStore refreshTokenStore,
        ISecureStore secureStore, ISettingsStore settings) : base(refreshTokenStore, settings, secureStore)
    {
        // Assigned before ValidateBiometricsState so it is ready if validation reaches
        // ValidatePlatformBiometricsState, which reads it.
        _manager = manager;
        
        ValidateBiometricsState();
    }

    public void SetFragmentActivityProvider(IFragmentActivityProvider fragmentActivityProvider)
    {
        _fragmentActivityProvider = fragmentActivityProvider;
    }

    /// <summary>
    /// Bridges one prompt to one task. A failure completes the task with a BiometricsException. A
    /// success completes it with the cipher from the result, which is null when the prompt was
    /// shown without a crypto object.
    /// </summary>
    private class BiometricsCallback : BiometricPrompt.AuthenticationCallback
    {
        private readonly TaskCompletionSource<Cipher?> _taskCompletionSource;
        private BiometricPrompt _prompt;

        public BiometricsCallback(TaskCompletionSource<Cipher?> taskCompletionSource)
        {
            _taskCompletionSource = taskCompletionSource;
        }

        public BiometricPrompt CreatePrompt(FragmentActivity fragmentActivity)
        {
            _prompt = new BiometricPrompt(fragmentActivity,
                ContextCompat.GetMainExecutor(fragmentActivity), this);

            return _prompt;
        }
            
        public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence? errString)
        {
            _prompt?.CancelAuthentication();
                
            // Cancellations by the system, the user or the negative button map to
            // AuthenticationCancel. Lockouts map to the temporary or permanent attempt limits, and
            // any other code maps to AuthenticationError.
            var exceptionType = errorCode switch
            {
                BiometricPrompt.ErrorCanceled => BiometricsException.ExceptionType.AuthenticationCancel,
                BiometricPrompt.ErrorUserCanceled => BiometricsException.ExceptionType.AuthenticationCancel,
                BiometricPrompt.ErrorNegativeButton => BiometricsException.ExceptionType.AuthenticationCancel,
                BiometricPrompt.ErrorLockout => BiometricsException.ExceptionType.TooManyAttemptsTemporary,
                BiometricPrompt.ErrorLockoutPermanent => BiometricsException.ExceptionType.TooManyAttemptsPermanent,
                _ => BiometricsException.ExceptionType.AuthenticationError
            };
                
            // TrySet ignores any later callback once the task is complete.
            _taskCompletionSource.TrySetException(new BiometricsException(exceptionType, null, errString.ToString()));
        }

        public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult? result)
        {
            var cipher = result?.CryptoObject?.Cipher;
            _taskCompletionSource.TrySetResult(cipher);
        }
    }

    protected override async Task SetUpPlatformBiometrics(string promptTitle, string promptMessage)
    {
        var fragmentActivity = _fragmentActivityProvider.GetFragmentActivity();
        // No cipher is passed here: the prompt only confirms that the user can authenticate. Its
        // result is discarded, but failures still throw.
        await ShowLoginWithBiometricsPromptAsync(null, fragmentActivity, promptTitle, promptMessage);
    }

    protected override async Task<string> AuthenticateWithPlatformBiometrics(string promptMessage)
    {
        var fragmentActivity = _fragmentActivityProvider.GetFragmentActivity();
        // Fetched before the prompt, so an invalidated key fails without the prompt being shown.
        var toUnlock = GetCipherToUnlock();

        var result = await ShowLoginWithBiometricsPromptAsync(toUnlock, fragmentActivity, promptMessage, null);
        
        switch (result)
        {
            // Null means no unlocked cipher came back, for instance when GetCipherToUnlock
            // returned null and the prompt ran without a crypto object.
            case null:
                throw new BiometricsException(BiometricsException.ExceptionType.AuthenticationFailure);
        }

        try
        {
            // Decrypts with the prompt-unlocked cipher. If SecureStore is not an
            // AndroidSecureStore, the token is null and is reported as invalidated.
            var token = (SecureStore as AndroidSecureStore)?.GetString(result, UserAccessController.RefreshTokenSecureStoreKey);

            if (token is null)
            {
                throw new BiometricsException(BiometricsException.ExceptionType.BiometricsInvalidated);
            }
            
            return token;
        }
        catch (Exception e) when (e is not BiometricsException)
        {
            // The filter lets the BiometricsException thrown above pass unchanged. Keystore key
            // errors become BiometricsInvalidated, and everything else becomes Other.
            var exceptionType = e switch
            {
                Android.Security.Keystore.KeyPermanentlyInvalidatedException =>
                    BiometricsException.ExceptionType.BiometricsInvalidated,
                InvalidKeyException => BiometricsException.ExceptionType.BiometricsInvalidated,
                _ => BiometricsException.ExceptionType.Other
            };
            throw new BiometricsException(exceptionType);
        }
    }

    private static Task<Cipher?> ShowLoginWithBiometricsPromptAsync(Cipher? cipher, FragmentActivity fragmentActivity, string promptTitle, string promptMessage)
    {
        // Continuations run asynchronously, so awaiting code does not resume inline inside the
        // prompt callback on the main thread.
        var tcs = new TaskCompletionSource<Cipher?>(TaskCreationOptions.RunContinuationsAsynchronously);

        // The prompt is built and shown on the main thread, and the task completes only when the
        // callback fires.
        MainThread.BeginInvokeOnMainThread(() => { ShowLoginWithBiometricsPrompt(cipher, fragmentActivity, new BiometricsCallback(tcs), promptTitle, promptMessage); });

        return tcs.Task;
    }

    private static void ShowLoginWithBiometricsPrompt(Cipher? cipher, FragmentActivity fragmentActivity, BiometricsCallback callback, string promptTitle, string promptMessage)
    {
        var promptInfo = new BiometricPrompt.PromptInfo.Builder()
            .SetTitle(promptTitle)
            .SetSubtitle(promptMessage)
            .SetNegativeButtonText(CancelButtonTitle)
            .Build();

        var prompt = callback.CreatePrompt(fragmentActivity);
        if (cipher != null)
        {
            var cryptoObject = new BiometricPrompt.CryptoObject(cipher);
            prompt.Authenticate(promptInfo, cryptoObject);
        }
        else
        {
            prompt.Authenticate(promptInfo);
        }
    }

    private Cipher? GetCipherToUnlock()
    {
        try
        {
            return (SecureStore as AndroidSecureStore)?.GetLockedCipher();
        }
        catch (Exception e)
        {
            // Failures while loading the cipher are mapped: invalidated or unrecoverable keys
            // become BiometricsInvalidated, and anything else becomes Other.
            var exceptionType = e switch
            {
                Android.Security.Keystore.KeyPermanentlyInvalidatedException =>
                    BiometricsException.ExceptionType.BiometricsInvalidated,
                Java.Security.UnrecoverableKeyException =>
                    BiometricsException.ExceptionType.BiometricsInvalidated,
                _ => BiometricsException.ExceptionType.Other
            };
                
            throw new BiometricsException(exceptionType);
        }
    }

    protected override BiometricsHardwareState ValidatePlatformBiometricsState()
    {
        var currentState = BiometricsFlags;
        
        var authenticationResult = _manager.CanAuthenticate();
        var hardwareAvailable = true;
        var hardwareEnrolled = true;

        // Results other than the three listed, such as success, leave both availability and
        // enrollment true.
        switch (authenticationResult)
        {
            case BiometricManager.BiometricErrorHwUnavailable:
                hardwareAvailable = false;
                break;
            case BiometricManager.BiometricErrorNoneEnrolled:
                hardwareEnrolled = false;
                break;
            case BiometricManager.BiometricErrorNoHardware:
                // A device with no biometric hardware at all is reported as a valid state with
                // every flag false.
                return new BiometricsHardwareState
                {
                    HardwareExists = false,
                    HardwareAvailable = false,
                    HardwareEnrolled = false,
                    HardwareStateIsValid = true
                };
        }
        
        // Stored flags of None mean nothing was saved yet, so the current hardware state is
        // accepted as valid without probing the key.
        if (currentState == BiometricsFlags.None)
        {
            return new BiometricsHardwareState
            {
                HardwareExists = true,
                HardwareAvailable = hardwareAvailable,
                HardwareEnrolled = hardwareEnrolled,
                HardwareStateIsValid = true
            };
        }

        // True when the stored flags match the hardware now. For example, stored Available without
        // Enrolled, with the device now available but not enrolled: the flags match and the
        // hardware is unready, so the early return below skips the key probe.
        var previousStateIndicatesHardwareReady = 
            currentState.HasFlag(BiometricsFlags.HardwareAvailable) == hardwareAvailable &&
            currentState.HasFlag(BiometricsFlags.HardwareEnrolled) == hardwareEnrolled;
        var currentStateIndicatesHardwareUnready = !hardwareAvailable || !hardwareEnrolled;

        if (previousStateIndicatesHardwareReady && currentStateIndicatesHardwareUnready)
        {
            return new BiometricsHardwareState
            {
                HardwareExists = true,
                HardwareAvailable = hardwareAvailable,
                HardwareEnrolled = hardwareEnrolled,
                HardwareStateIsValid = true
            };
        }

        // Otherwise the locked cipher is loaded as a probe. Success keeps the state valid; any
        // exception marks it invalid while keeping the hardware flags.
        try
        {
            (SecureStore as AndroidSecureStore)?.GetLockedCipher();
            return new BiometricsHardwareState
            {
                HardwareExists = true,
                HardwareAvailable = hardwareAvailable,
                HardwareEnrolled = hardwareEnrolled,
                HardwareStateIsValid = true
            };
        }
        catch (Exception)
        {
            return new BiometricsHardwareState()
            {
                HardwareExists = true,
                HardwareAvailable = hardwareAvailable,
                HardwareEnrolled = hardwareEnrolled,
                HardwareStateIsValid = false
            };
        }
    }
}
