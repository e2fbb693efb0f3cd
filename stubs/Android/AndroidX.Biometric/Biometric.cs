// Stand-in for AndroidX.Biometric: the device says whether biometrics are available, and answers a shown prompt (Device.AnswerBiometricPrompt).
using Android.Content;
using AndroidStandIn;
using AndroidX.Fragment.App;
using Java.Lang;
using Java.Util.Concurrent;
using Javax.Crypto;

namespace AndroidX.Biometric
{
    public class BiometricManager : Java.Lang.Object
    {
        public const int BiometricSuccess = 0;
        public const int BiometricErrorHwUnavailable = 1;
        public const int BiometricErrorNoneEnrolled = 11;
        public const int BiometricErrorNoHardware = 12;

        private BiometricManager()
        {
        }

        public static BiometricManager From(Context context) => new BiometricManager();

        /// <summary>
        /// Only two results come back here, taken from the device's enrolled flag, while the
        /// library can also report missing or unavailable hardware.
        /// </summary>
        public int CanAuthenticate() => Device.FingerprintEnrolled ? BiometricSuccess : BiometricErrorNoneEnrolled;
    }

    public class BiometricPrompt : Java.Lang.Object
    {
        public const int ErrorCanceled = 5;
        public const int ErrorLockout = 7;
        public const int ErrorLockoutPermanent = 9;
        public const int ErrorUserCanceled = 10;
        public const int ErrorNegativeButton = 13;

        private readonly IExecutor _executor;
        private readonly AuthenticationCallback _callback;

        public BiometricPrompt(FragmentActivity fragmentActivity, IExecutor executor, AuthenticationCallback callback)
        {
            _executor = executor;
            _callback = callback;
        }

        // What the shown prompt says.
        public PromptInfo Info { get; private set; }

        public CryptoObject Crypto { get; private set; }

        public void Authenticate(PromptInfo info) => Authenticate(info, null);

        public void Authenticate(PromptInfo info, CryptoObject crypto)
        {
            Info = info;
            Crypto = crypto;
            // No prompt is shown here; the prompt only waits until the device answers it or it is
            // cancelled.
            Device.PendingBiometricPrompt = this;
        }

        public void CancelAuthentication()
        {
            if (Device.PendingBiometricPrompt == this)
            {
                Device.PendingBiometricPrompt = null;
                Answer(false, ErrorCanceled);
            }
        }

        // A recognised biometric unlocks the crypto object's cipher for its keystore key.
        internal void Answer(bool succeed, int errorCode)
        {
            if (succeed)
            {
                if (Crypto?.Cipher != null)
                {
                    Crypto.Cipher.Authenticated = true;
                }
                _executor.Execute(new Runnable(() => _callback.OnAuthenticationSucceeded(new AuthenticationResult(Crypto))));
                return;
            }
            var message = errorCode switch
            {
                ErrorNegativeButton => Info?.NegativeButtonText,
                ErrorUserCanceled => "Fingerprint operation canceled by user.",
                ErrorCanceled => "Fingerprint operation canceled.",
                ErrorLockout => "Too many attempts. Try again later.",
                ErrorLockoutPermanent => "Too many attempts. Fingerprint sensor disabled.",
                _ => "Biometric error " + errorCode
            };
            _executor.Execute(new Runnable(() => _callback.OnAuthenticationError(errorCode, new String(message))));
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError(int errorCode, ICharSequence errString)
            {
            }

            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            internal AuthenticationResult(CryptoObject crypto)
            {
                CryptoObject = crypto;
            }

            public CryptoObject CryptoObject { get; }
        }

        public class CryptoObject : Java.Lang.Object
        {
            public CryptoObject(Cipher cipher)
            {
                Cipher = cipher;
            }

            public Cipher Cipher { get; }
        }

        public class PromptInfo : Java.Lang.Object
        {
            public string Title { get; private set; }

            public string Subtitle { get; private set; }

            public string NegativeButtonText { get; private set; }

            public class Builder : Java.Lang.Object
            {
                private readonly PromptInfo _info = new PromptInfo();

                public Builder SetTitle(string title)
                {
                    _info.Title = title;
                    return this;
                }

                public Builder SetSubtitle(string subtitle)
                {
                    _info.Subtitle = subtitle;
                    return this;
                }

                public Builder SetNegativeButtonText(string negativeButtonText)
                {
                    _info.NegativeButtonText = negativeButtonText;
                    return this;
                }

                /// <summary>
                /// Nothing is checked here, unlike the library, whose Build throws when the title
                /// is empty or, without device credential, the negative button text is empty.
                /// </summary>
                public PromptInfo Build() => _info;
            }
        }
    }
}
