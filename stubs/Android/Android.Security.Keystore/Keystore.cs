// Stand-in for Android.Security.Keystore: the key generation spec of the Android keystore and its invalidated-key exception.
using Java.Security;
using Java.Security.Spec;

namespace Android.Security.Keystore
{
    [System.Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2
    }

    public sealed class KeyGenParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        private KeyGenParameterSpec(Builder builder)
        {
            KeystoreAlias = builder.Alias;
            KeySize = builder.KeySize;
            IsUserAuthenticationRequired = builder.AuthenticationRequired;
        }

        public string KeystoreAlias { get; }

        public int KeySize { get; }

        public bool IsUserAuthenticationRequired { get; }

        public sealed class Builder : Java.Lang.Object
        {
            internal readonly string Alias;
            internal int KeySize = -1;
            internal bool AuthenticationRequired;

            /// <summary>
            /// purposes is dropped, as are the digests and paddings below, while Android keeps all
            /// three in the spec it builds.
            /// </summary>
            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                Alias = keystoreAlias;
            }

            public Builder SetDigests(params string[] digests) => this;

            public Builder SetEncryptionPaddings(params string[] paddings) => this;

            public Builder SetUserAuthenticationRequired(bool required)
            {
                AuthenticationRequired = required;
                return this;
            }

            public Builder SetKeySize(int keySize)
            {
                KeySize = keySize;
                return this;
            }

            public KeyGenParameterSpec Build() => new KeyGenParameterSpec(this);
        }
    }

    public class KeyPermanentlyInvalidatedException : InvalidKeyException
    {
        public KeyPermanentlyInvalidatedException(string message) : base(message)
        {
        }
    }
}
