/*
 * Stores flags, numbers and strings in Android shared preferences. Each setter opens its own
 * editor and commits its single change synchronously before returning.
 */
using Android.Content;
using Shared.Source.Platform;

namespace AndroidApp.Source.Platform;

public class AndroidSettingsStore : ISettingsStore
{
    private readonly ISharedPreferences _preferences;

    public AndroidSettingsStore(ISharedPreferences preferences)
    {
        _preferences = preferences;
    }

    public bool GetBool(string key)
    {
        // A missing key reads back as false.
        return _preferences.GetBoolean(key, false);
    }

    public void SetBool(string key, bool value)
    {
        _preferences.Edit().PutBoolean(key, value).Commit();
    }

    public int GetInt(string key, int defaultVal = 0)
    {
        return _preferences.GetInt(key, defaultVal);
    }

    public void SetInt(string key, int value)
    {
        _preferences.Edit().PutInt(key, value).Commit();
    }

    public string GetString(string key)
    {
        // A missing key reads back as an empty string.
        return _preferences.GetString(key, "");
    }

    public void SetString(string key, string value)
    {
        // Null removes the key, which is how AndroidSecureStore.RemoveString clears an entry.
        _preferences.Edit().PutString(key, value).Commit();
    }
}
