// Stand-in for Javax.Crypto (Cipher for AES/GCM and RSA/OAEP, KeyGenerator, specs), handed on to .NET's AesGcm and RSA.
using System;
using System.Security.Cryptography;
using Android.Runtime;
using Java.Security;
using Java.Security.Spec;
using Javax.Crypto.Spec;

namespace Javax.Crypto
{
    /// <summary>
    /// Cipher splits the transformation into algorithm and padding: AES runs through .NET AesGcm
    /// with the tag appended to the ciphertext, RSA through OAEP, and a private key that requires
    /// user authentication decrypts only after Authenticated is set.
    /// </summary>
    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2,
        WrapMode = 3,
        UnwrapMode = 4
    }

    public enum KeyType
    {
        SecretKey = 3
    }

    public interface ISecretKey : IKey
    {
    }

    public class Cipher : Java.Lang.Object
    {
        private readonly string _algorithm;
        private readonly string _padding;
        private CipherMode _mode;
        private IKey _key;
        private IAlgorithmParameterSpec _params;
        private byte[] _iv;

        private Cipher(string transformation)
        {
            var parts = transformation.Split('/');
            _algorithm = parts[0];
            _padding = parts.Length > 2 ? parts[2] : "";
        }

        // Set when a biometric prompt authenticated this cipher's keystore key.
        internal bool Authenticated { get; set; }

        public static Cipher GetInstance(string transformation)
        {
            if (!transformation.StartsWith("AES/GCM/") && !transformation.StartsWith("RSA/"))
            {
                throw new NoSuchAlgorithmException(transformation);
            }
            return new Cipher(transformation);
        }

        public void Init(CipherMode opmode, IKey key)
        {
            Init(opmode, key, null);
        }

        public void Init(CipherMode opmode, IKey key, IAlgorithmParameterSpec @params)
        {
            if (key == null)
            {
                throw new InvalidKeyException("no key");
            }
            _mode = opmode;
            _key = key;
            _params = @params;
            Authenticated = false;
            _iv = @params is GCMParameterSpec gcm ? gcm.GetIV() : null;
            if (_algorithm == "AES" && _iv == null && opmode == CipherMode.EncryptMode)
            {
                _iv = RandomNumberGenerator.GetBytes(12);
            }
        }

        public byte[] GetIV() => _iv;

        public byte[] DoFinal(byte[] input)
        {
            if (_algorithm == "RSA")
            {
                return _mode == CipherMode.EncryptMode ? RsaEncrypt(input) : RsaDecrypt(input);
            }
            // Tag length in bytes from the spec's bits, for example TLen 128 gives 16; with no GCM
            // spec it is 16.
            var tagLength = (_params as GCMParameterSpec)?.TLen / 8 ?? 16;
            using var aes = new AesGcm(_key.GetEncoded(), tagLength);
            // Encrypting again with the same IV is allowed here; Java's GCM cipher throws
            // IllegalStateException unless it is initialized anew.
            if (_mode == CipherMode.EncryptMode)
            {
                var output = new byte[input.Length + tagLength];
                aes.Encrypt(_iv, input, output.AsSpan(0, input.Length), output.AsSpan(input.Length));
                return output;
            }
            // Input shorter than the tag gives .NET's OverflowException here, where Java reports
            // AEADBadTagException.
            var plain = new byte[input.Length - tagLength];
            try
            {
                aes.Decrypt(_iv, input.AsSpan(0, plain.Length), input.AsSpan(plain.Length), plain);
            }
            catch (CryptographicException e)
            {
                throw new AEADBadTagException(e.Message);
            }
            return plain;
        }

        public byte[] Wrap(IKey key) => RsaEncrypt(key.GetEncoded());

        /// <summary>
        /// wrappedKeyType is ignored: the result is always a SecretKeySpec.
        /// </summary>
        public IKey Unwrap(byte[] wrappedKey, string wrappedKeyAlgorithm, KeyType wrappedKeyType)
        {
            var algorithm = wrappedKeyAlgorithm.Split('/')[0];
            return new SecretKeySpec(RsaDecrypt(wrappedKey), algorithm);
        }

        private byte[] RsaEncrypt(byte[] data)
        {
            var rsa = (_key as RsaPublicKey)?.Rsa ?? (_key as RsaPrivateKey)?.Rsa;
            return rsa.Encrypt(data, OaepPadding());
        }

        private byte[] RsaDecrypt(byte[] data)
        {
            if (!(_key is RsaPrivateKey privateKey))
            {
                throw new InvalidKeyException("decryption needs a private key");
            }
            if (privateKey.UserAuthenticationRequired && !Authenticated)
            {
                throw new IllegalBlockSizeException("Key user not authenticated");
            }
            try
            {
                return privateKey.Rsa.Decrypt(data, OaepPadding());
            }
            catch (CryptographicException e)
            {
                throw new BadPaddingException(e.Message);
            }
        }

        // OAEP with the digest of the parameter spec (else of the transformation); .NET uses that digest for MGF1 too.
        private RSAEncryptionPadding OaepPadding()
        {
            var digest = (_params as OAEPParameterSpec)?.DigestAlgorithm ?? _padding;
            if (digest.Contains("512"))
            {
                return RSAEncryptionPadding.OaepSHA512;
            }
            if (digest.Contains("384"))
            {
                return RSAEncryptionPadding.OaepSHA384;
            }
            return digest.Contains("256") ? RSAEncryptionPadding.OaepSHA256 : RSAEncryptionPadding.OaepSHA1;
        }
    }

    public class KeyGenerator : Java.Lang.Object
    {
        private int _keySize = 128;

        private KeyGenerator()
        {
        }

        public static KeyGenerator GetInstance(string algorithm)
        {
            if (algorithm != "AES")
            {
                throw new NoSuchAlgorithmException(algorithm);
            }
            return new KeyGenerator();
        }

        /// <summary>
        /// Any size is accepted here; Java's AES KeyGenerator rejects all but 128, 192 and 256.
        /// </summary>
        public void Init(int keysize)
        {
            _keySize = keysize;
        }

        public ISecretKey GenerateKey() => new SecretKeySpec(RandomNumberGenerator.GetBytes(_keySize / 8), "AES");
    }

    public class BadPaddingException : GeneralSecurityException
    {
        public BadPaddingException(string message) : base(message)
        {
        }
    }

    public class AEADBadTagException : BadPaddingException
    {
        public AEADBadTagException(string message) : base(message)
        {
        }
    }

    public class IllegalBlockSizeException : GeneralSecurityException
    {
        public IllegalBlockSizeException(string message) : base(message)
        {
        }
    }
}

namespace Javax.Crypto.Spec
{
    public class SecretKeySpec : Java.Lang.Object, ISecretKey, IKeySpec
    {
        private readonly byte[] _key;

        public SecretKeySpec(byte[] key, string algorithm)
        {
            _key = key;
            Algorithm = algorithm;
        }

        public string Algorithm { get; }

        public byte[] GetEncoded() => _key;
    }

    public class GCMParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        private readonly byte[] _iv;

        public GCMParameterSpec(int tLen, byte[] src)
        {
            TLen = tLen;
            _iv = src;
        }

        public int TLen { get; }

        public byte[] GetIV() => _iv;
    }

    public class OAEPParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        /// <summary>
        /// mgfName, mgfSpec and pSrc are dropped, so MGF1 follows the main digest, unlike Java,
        /// where they set it.
        /// </summary>
        public OAEPParameterSpec(string mdName, string mgfName, IAlgorithmParameterSpec mgfSpec, PSource pSrc)
        {
            DigestAlgorithm = mdName;
        }

        public string DigestAlgorithm { get; }
    }

    public class PSource : Java.Lang.Object
    {
        private PSource()
        {
        }

        // The empty encoding input P, the only one used.
        public sealed class PSpecified : PSource
        {
            public static readonly PSpecified Default = new PSpecified();

            private PSpecified()
            {
            }
        }
    }
}
