/*
 * Encrypts values with CryptoHelper before writing them to the settings store, and decrypts them
 * on read. The first Encrypt argument marks values that need a biometrics-unlocked cipher to be
 * read back.
 */
using Javax.Crypto;
using Shared.Source.Platform;
using AndroidApp.Source.Crypto;

namespace AndroidApp.Source.Platform;

public class AndroidSecureStore : ISecureStore
{
    private readonly ISettingsStore _settingsStore;
    private readonly CryptoHelper _cryptoHelper;

    public AndroidSecureStore(ISettingsStore settingsStore, CryptoHelper crypto)
    {
        _settingsStore = settingsStore;
        _cryptoHelper = crypto;
    }

    public void SetStringWithBiometricsLock(string key, string value)
    {
        var encryptedVal = _cryptoHelper.Encrypt(true, value);
        _settingsStore.SetString(key, encryptedVal);
    }

    public void SetString(string key, string value)
    {
        var encryptedVal = _cryptoHelper.Encrypt(false, value);
        _settingsStore.SetString(key, encryptedVal);
    }

    public string GetString(string key)
    {
        var value = _settingsStore.GetString(key);
        var cipher = _cryptoHelper.GetUnlockedCipherForDecrypt();
        return _cryptoHelper.Decrypt(cipher, value);
    }

    /// <summary>
    /// For biometrics-locked values, the cipher comes from a prompt that unlocked the one returned
    /// by GetLockedCipher.
    /// </summary>
    public string GetString(Cipher cipher, string key)
    {
        var value = _settingsStore.GetString(key);
        return _cryptoHelper.Decrypt(cipher, value);
    }

    public Cipher? GetLockedCipher()
    {
        return _cryptoHelper.GetLockedCipherForDecrypt();
    }

    public void RemoveString(string key)
    {
        // With AndroidSettingsStore, writing null removes the key.
        _settingsStore.SetString(key, null);
    }
}
