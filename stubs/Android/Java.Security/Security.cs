// Stand-in for Java.Security (KeyStore "AndroidKeyStore", key pairs, key factory, exceptions), handed on to .NET's RSA.
using System;
using System.Security.Cryptography;
using Android.Runtime;
using AndroidStandIn;
using Java.Security.Cert;
using Java.Security.Spec;

namespace Java.Security
{
    /// <summary>
    /// Keys are .NET RSA objects, and a pair generated for the KeyStoreFile.ProviderName provider
    /// with a KeyGenParameterSpec is saved through KeyStoreFile under its alias, so KeyStore
    /// lookups rebuild it later with the same user-authentication flag.
    /// </summary>
    public interface IKey : IJavaObject
    {
        string Algorithm { get; }

        byte[] GetEncoded();
    }

    public interface IPublicKey : IKey
    {
    }

    public interface IPrivateKey : IKey
    {
    }

    public class Provider : Java.Lang.Object
    {
        public Provider(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public sealed class KeyPair : Java.Lang.Object
    {
        public KeyPair(IPublicKey publicKey, IPrivateKey privateKey)
        {
            Public = publicKey;
            Private = privateKey;
        }

        public IPublicKey Public { get; }

        public IPrivateKey Private { get; }
    }

    public class KeyStore : Java.Lang.Object
    {
        private bool _loaded;

        private KeyStore(string type)
        {
            Provider = new Provider(type);
        }

        public Provider Provider { get; }

        public static KeyStore GetInstance(string type)
        {
            if (type != KeyStoreFile.ProviderName)
            {
                throw new KeyStoreException(type + " not found");
            }
            return new KeyStore(type);
        }

        /// <summary>
        /// The parameter is ignored; loading only sets the flag that every other KeyStore call
        /// checks first.
        /// </summary>
        public void Load(ILoadStoreParameter param)
        {
            _loaded = true;
        }

        public bool ContainsAlias(string alias)
        {
            CheckLoaded();
            return KeyStoreFile.Get(alias) != null;
        }

        public IEntry GetEntry(string alias, IProtectionParameter protParam)
        {
            CheckLoaded();
            var rsa = KeyStoreFile.Get(alias);
            return rsa == null ? null : new PrivateKeyEntry(new RsaPrivateKey(rsa, KeyStoreFile.RequiresAuthentication(alias)));
        }

        public Certificate GetCertificate(string alias)
        {
            CheckLoaded();
            var rsa = KeyStoreFile.Get(alias);
            return rsa == null ? null : new Certificate(new RsaPublicKey(rsa));
        }

        public void DeleteEntry(string alias)
        {
            CheckLoaded();
            KeyStoreFile.Delete(alias);
        }

        private void CheckLoaded()
        {
            if (!_loaded)
            {
                throw new KeyStoreException("KeyStore not initialized");
            }
        }

        public interface ILoadStoreParameter : IJavaObject
        {
        }

        public interface IProtectionParameter : IJavaObject
        {
        }

        public interface IEntry : IJavaObject
        {
        }

        public sealed class PrivateKeyEntry : Java.Lang.Object, IEntry
        {
            internal PrivateKeyEntry(IPrivateKey privateKey)
            {
                PrivateKey = privateKey;
            }

            public IPrivateKey PrivateKey { get; }
        }
    }

    public class KeyPairGenerator : Java.Lang.Object
    {
        private readonly string _algorithm;
        private readonly Provider _provider;
        private IAlgorithmParameterSpec _spec;

        private KeyPairGenerator(string algorithm, Provider provider)
        {
            _algorithm = algorithm;
            _provider = provider;
        }

        public static KeyPairGenerator GetInstance(string algorithm, Provider provider)
        {
            if (algorithm != "RSA")
            {
                throw new NoSuchAlgorithmException(algorithm);
            }
            return new KeyPairGenerator(algorithm, provider);
        }

        public void Initialize(IAlgorithmParameterSpec spec)
        {
            _spec = spec;
        }

        public KeyPair GenerateKeyPair()
        {
            // Only the key size, alias and authentication flag of a KeyGenParameterSpec are used;
            // any other spec gives a 2048-bit key that is not saved.
            var spec = _spec as Android.Security.Keystore.KeyGenParameterSpec;
            var rsa = RSA.Create(spec?.KeySize > 0 ? spec.KeySize : 2048);
            var authenticationRequired = spec?.IsUserAuthenticationRequired ?? false;
            if (spec != null && _provider?.Name == KeyStoreFile.ProviderName)
            {
                KeyStoreFile.Put(spec.KeystoreAlias, rsa, authenticationRequired);
            }
            return new KeyPair(new RsaPublicKey(rsa), new RsaPrivateKey(rsa, authenticationRequired));
        }
    }

    public class KeyFactory : Java.Lang.Object
    {
        private KeyFactory()
        {
        }

        public static KeyFactory GetInstance(string algorithm)
        {
            if (algorithm != "RSA")
            {
                throw new NoSuchAlgorithmException(algorithm);
            }
            return new KeyFactory();
        }

        /// <summary>
        /// Only X509EncodedKeySpec is taken; RSAPublicKeySpec, which Java's RSA KeyFactory accepts,
        /// throws here.
        /// </summary>
        public IPublicKey GeneratePublic(IKeySpec keySpec)
        {
            if (!(keySpec is X509EncodedKeySpec x509))
            {
                throw new InvalidKeySpecException("unsupported key spec");
            }
            var rsa = RSA.Create();
            rsa.ImportSubjectPublicKeyInfo(x509.GetEncoded(), out _);
            return new RsaPublicKey(rsa);
        }
    }

    internal sealed class RsaPublicKey : Java.Lang.Object, IPublicKey
    {
        public RsaPublicKey(RSA rsa)
        {
            Rsa = rsa;
        }

        public RSA Rsa { get; }

        public string Algorithm => "RSA";

        public byte[] GetEncoded() => Rsa.ExportSubjectPublicKeyInfo();
    }

    // A keystore private key never leaves the keystore: GetEncoded is null, as on Android.
    internal sealed class RsaPrivateKey : Java.Lang.Object, IPrivateKey
    {
        public RsaPrivateKey(RSA rsa, bool userAuthenticationRequired)
        {
            Rsa = rsa;
            UserAuthenticationRequired = userAuthenticationRequired;
        }

        public RSA Rsa { get; }

        public bool UserAuthenticationRequired { get; }

        public string Algorithm => "RSA";

        public byte[] GetEncoded() => null;
    }

    public class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException(string message) : base(message)
        {
        }
    }

    public class KeyStoreException : GeneralSecurityException
    {
        public KeyStoreException(string message) : base(message)
        {
        }
    }

    public class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException(string message) : base(message)
        {
        }
    }

    public class InvalidKeyException : GeneralSecurityException
    {
        public InvalidKeyException(string message) : base(message)
        {
        }
    }

    public class UnrecoverableKeyException : GeneralSecurityException
    {
        public UnrecoverableKeyException(string message) : base(message)
        {
        }
    }
}

namespace Java.Security.Cert
{
    /// <summary>
    /// Holds just a public key, without the encoding or verification of Java's Certificate.
    /// </summary>
    public class Certificate : Java.Lang.Object
    {
        public Certificate(IPublicKey publicKey)
        {
            PublicKey = publicKey;
        }

        public IPublicKey PublicKey { get; }
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec : IJavaObject
    {
    }

    public interface IKeySpec : IJavaObject
    {
    }

    public class X509EncodedKeySpec : Java.Lang.Object, IKeySpec
    {
        private readonly byte[] _encoded;

        public X509EncodedKeySpec(byte[] encodedKey)
        {
            _encoded = encodedKey;
        }

        public byte[] GetEncoded() => _encoded;
    }

    public class MGF1ParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        public static readonly MGF1ParameterSpec Sha1 = new MGF1ParameterSpec();

        private MGF1ParameterSpec()
        {
        }
    }

    public class InvalidKeySpecException : GeneralSecurityException
    {
        public InvalidKeySpecException(string message) : base(message)
        {
        }
    }
}
