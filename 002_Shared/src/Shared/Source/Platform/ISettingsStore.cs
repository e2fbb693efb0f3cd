/*
 * Contract for keyed bool, int and string settings; GetInt's fallback value defaults to 0.
 */
namespace Shared.Source.Platform
{
    public interface ISettingsStore
    {
        bool GetBool(string key);

        void SetBool(string key, bool value);

        int GetInt(string key, int defaultVal = 0);

        void SetInt(string key, int value);

        string GetString(string key);

        void SetString(string key, string value);
    }
}
