/*
 * Encrypts strings by sealing them with a fresh AES-GCM key on each call and wrapping that key
 * with an RSA key pair kept in the Android keystore under one of two aliases, one of which
 * requires user authentication. Encrypt packs the wrapped key, IV and ciphertext into one Base64
 * string. To decrypt, a caller first obtains an unwrap cipher from GetLockedCipherForDecrypt or
 * GetUnlockedCipherForDecrypt, matching the alias used to encrypt, and then passes it to Decrypt.
 * Key pairs are generated when their alias is missing. Entries that cannot be read, or whose key
 * has been invalidated, are deleted so the next call generates a new pair.
 */
using System;
using System.Text;
using Android.Security.Keystore;
using Android.Util;
using Java.Nio;
using Java.Security;
using Java.Security.Cert;
using Java.Security.Spec;
using Javax.Crypto;
using Javax.Crypto.Spec;

namespace AndroidApp.Source.Crypto
{
    public class CryptoHelper
    {
        private const string KeyStoreType = "AndroidKeyStore";

        /// <summary>
        /// Two independent key pairs: the biometrics alias is generated with user authentication
        /// required, the other without.
        /// </summary>
        private const string KeyAliasNoBiometrics = "KeyAliasNoBiometrics";
        private const string KeyAliasBiometrics = "KeyAliasBiometrics";
        /// <summary>
        /// Bits of the per-message AES key created in CreateSymmetricAesKey.
        /// </summary>
        private const int AesKeySize = 128;
        /// <summary>
        /// Also passed to Unwrap in Decrypt as the algorithm of the recovered key.
        /// </summary>
        private const string AesCipher = "AES/GCM/NoPadding";

        private const int RsaKeySize = 2048;
        private const string RsaCipher = "RSA/ECB/OAEPWithSHA-512AndMGF1Padding";
        /// <summary>
        /// The keystore must be loaded before any alias lookup; the constructor does this.
        /// </summary>
        private readonly KeyStore _keyStore = KeyStore.GetInstance(KeyStoreType);

        public CryptoHelper()
        {
            _keyStore.Load(null);
        }

        /// <summary>
        /// Builds an RSA cipher in unwrap mode with the private key of the authenticated alias,
        /// generating the pair if it does not exist yet.
        /// </summary>
        public Cipher GetLockedCipherForDecrypt()
        {
            return GetRsaCipher(_keyStore, KeyAliasBiometrics, CipherMode.UnwrapMode, true);
        }

        /// <summary>
        /// Same as the locked variant but uses the alias whose key needs no user authentication.
        /// </summary>
        public Cipher GetUnlockedCipherForDecrypt()
        {
            return GetRsaCipher(_keyStore, KeyAliasNoBiometrics, CipherMode.UnwrapMode, false);
        }

        /// <summary>
        /// The string is encoded as UTF-8 and the packed bytes are returned as Base64.
        /// </summary>
        public string Encrypt(bool useBiometrics, string plainText)
        {
            var textBytes = Encoding.UTF8.GetBytes(plainText);
            var encryptedBytes = Encrypt(useBiometrics, textBytes);
            return Base64.EncodeToString(encryptedBytes, Base64Flags.Default);
        }

        /// <summary>
        /// The cipher must be in unwrap mode with the private key of the alias that was used to
        /// encrypt this text; otherwise Unwrap fails.
        /// </summary>
        public string Decrypt(Cipher cipher, string cipherText)
        {
            var cipherBytes = Base64.Decode(cipherText, Base64Flags.Default);
            var result = Decrypt(cipher, cipherBytes);
            return Encoding.UTF8.GetString(result);
        }

        /// <summary>
        /// Output layout: 4-byte big-endian wrapped-key length, wrapped key, 4-byte IV length, IV,
        /// then the GCM ciphertext with its tag appended. For example, a 256-byte wrapped key, a
        /// 12-byte IV and 20 bytes of ciphertext give 4+256+4+12+20 = 296 bytes.
        /// </summary>
        private byte[] Encrypt(bool useBiometrics, byte[] plainText)
        {
            var keyAlias = useBiometrics ? KeyAliasBiometrics : KeyAliasNoBiometrics;
            var symmetricKey = CreateSymmetricAesKey();

            var aesCipher = GetAesCipher();
            // Init without parameters lets the provider choose a random IV, which is read back
            // after encryption so it can be stored with the data.
            aesCipher.Init(CipherMode.EncryptMode, symmetricKey);
            var aesEncryptedBytes = aesCipher.DoFinal(plainText);
            var iv = aesCipher.GetIV();

            // Wrapping needs only the public key, so a user-authenticated alias can still encrypt
            // without the user being present.
            var rsaCipher = GetRsaCipher(_keyStore, keyAlias, CipherMode.WrapMode, useBiometrics);
            var wrappedKeyBytes = rsaCipher.Wrap(symmetricKey);
            var buffer = ByteBuffer.Allocate(4 + wrappedKeyBytes.Length + 4 + iv.Length + aesEncryptedBytes.Length);
            buffer.PutInt(wrappedKeyBytes.Length);
            buffer.Put(wrappedKeyBytes);
            buffer.PutInt(iv.Length);
            buffer.Put(iv);
            buffer.Put(aesEncryptedBytes);
            // The buffer was sized exactly, so after Rewind, Remaining equals the whole capacity
            // and Get copies every byte.
            buffer.Rewind();
            var result = new byte[buffer.Remaining()];
            buffer.Get(result);
            return result;
        }

        /// <summary>
        /// Reads the fields in the same order Encrypt wrote them; the length prefixes are read as
        /// big-endian ints, which is ByteBuffer's default.
        /// </summary>
        private byte[] Decrypt(Cipher unlockedCipher, byte[] cipherText)
        {
            var buffer = ByteBuffer.Wrap(cipherText);
            var wrappedKeyLength = buffer.Int;
            var wrappedKeyBytes = new byte[wrappedKeyLength];
            buffer.Get(wrappedKeyBytes);

            var ivLength = buffer.Int;
            var ivBytes = new byte[ivLength];
            buffer.Get(ivBytes);

            // The ciphertext is whatever remains after both 4-byte length fields, the key and the
            // IV, e.g. 296-256-4-12-4 = 20.
            var aesEncryptedBytes = new byte[cipherText.Length - wrappedKeyLength - 4 - ivLength - 4];
            buffer.Get(aesEncryptedBytes);

            var symetricKey = unlockedCipher.Unwrap(wrappedKeyBytes, AesCipher, KeyType.SecretKey);

            var aesCipher = GetAesCipher();
            // A 128-bit tag length; DoFinal checks the tag and throws if the data or key does not
            // match.
            var gcmSpec = new GCMParameterSpec(128, ivBytes);
            aesCipher.Init(CipherMode.DecryptMode, symetricKey, gcmSpec);
            return aesCipher.DoFinal(aesEncryptedBytes);
        }

        /// <summary>
        /// Returns the stored private key if the alias holds a private key entry. If the alias
        /// holds anything else, that entry is deleted and a new pair is generated. If reading the
        /// entry throws, the entry is deleted and the exception is rethrown, so the next call
        /// generates a new pair. Anything encrypted under the old pair can then no longer be
        /// decrypted.
        /// </summary>
        private IPrivateKey GetPrivateKey(KeyStore keyStore, string alias, bool useBiometrics)
        {
            if (keyStore.ContainsAlias(alias))
            {
                try
                {
                    var entry = keyStore.GetEntry(alias, null);
                    if (entry is KeyStore.PrivateKeyEntry privateKeyEntry) return privateKeyEntry.PrivateKey;
                    DeleteKeystoreEntry(keyStore, alias);
                }
                catch (GeneralSecurityException)
                {
                    DeleteKeystoreEntry(keyStore, alias);
                    throw;
                }
            }
            // Reached when the alias is absent or its entry was discarded above.
            var keyPair = CreateAsymmetricRsaKeyPair(keyStore, alias, useBiometrics);
            return keyPair?.Private;
        }

        /// <summary>
        /// Takes the public key from the certificate stored with the pair. If there is no
        /// certificate, the entry is dropped and a new pair is generated.
        /// </summary>
        private IPublicKey GetPublicKey(KeyStore keyStore, string alias, bool useBiometrics)
        {
            if (keyStore.ContainsAlias(alias))
            {
                var certificate = keyStore.GetCertificate(alias);
                if (certificate != null) return certificate.PublicKey;
                DeleteKeystoreEntry(keyStore, alias);
            }
            var keyPair = CreateAsymmetricRsaKeyPair(keyStore, alias, useBiometrics);
            return keyPair?.Public;
        }

        /// <summary>
        /// Wrap mode uses the public key; any other mode uses the private key.
        /// </summary>
        private Cipher GetRsaCipher(KeyStore keyStore, string alias, CipherMode mode, bool useBiometrics)
        {
            // The same OAEP parameters are used for both wrap and unwrap, so the padding agrees on
            // both sides.
            var oaepSpec = new OAEPParameterSpec("SHA-256", "MGF1", MGF1ParameterSpec.Sha1, PSource.PSpecified.Default);
            IKey key;
            if (mode == CipherMode.WrapMode)
            {
                var publicKey = GetPublicKey(keyStore, alias, useBiometrics);
                // Rebuilds the public key from its X.509 encoding, so the cipher receives an
                // ordinary key object instead of the keystore's.
                key = KeyFactory.GetInstance(publicKey.Algorithm).GeneratePublic(new X509EncodedKeySpec(publicKey.GetEncoded()));
            }
            else
            {
                key = GetPrivateKey(keyStore, alias, useBiometrics);
            }

            var cipher = GetRsaCipher();
            try
            {
                cipher.Init(mode, key, oaepSpec);
            }
            catch (KeyPermanentlyInvalidatedException)
            {
                DeleteKeystoreEntry(keyStore, alias);
                throw;
            }
            return cipher;
        }

        /// <summary>
        /// The pair is registered only for the Decrypt purpose, and its digests and padding must
        /// cover what GetRsaCipher passes to Init. With useBiometrics set, use of the private key
        /// requires user authentication.
        /// </summary>
        private KeyPair CreateAsymmetricRsaKeyPair(KeyStore keyStore, string alias, bool useBiometrics)
        {
            var builder = new KeyGenParameterSpec.Builder(alias, KeyStorePurpose.Decrypt)
                .SetDigests("SHA-256", "SHA-512")
                .SetEncryptionPaddings("OAEPPadding")
                .SetUserAuthenticationRequired(useBiometrics)
                .SetKeySize(RsaKeySize);
            var spec = builder.Build();
            var gen = KeyPairGenerator.GetInstance("RSA", keyStore.Provider);
            gen.Initialize(spec);
            return gen.GenerateKeyPair();
        }

        /// <summary>
        /// A software AES key that is never stored; it persists only in wrapped form inside the
        /// encrypted output.
        /// </summary>
        private IKey CreateSymmetricAesKey()
        {
            var gen = KeyGenerator.GetInstance("AES");
            gen.Init(AesKeySize);
            return gen.GenerateKey();
        }

        private Cipher GetAesCipher()
        {
            return Cipher.GetInstance(AesCipher);
        }

        private Cipher GetRsaCipher()
        {
            return Cipher.GetInstance(RsaCipher);
        }

        /// <summary>
        /// Errors are swallowed so this cleanup never replaces an exception that the caller is
        /// about to rethrow.
        /// </summary>
        private void DeleteKeystoreEntry(KeyStore keyStore, string alias)
        {
            try
            {
                keyStore.DeleteEntry(alias);
            }
            catch (Exception)
            {
                //ignore
            }
        }
    }
}
