/*
 * Contract for keyed secure string storage; one setter adds a biometric lock.
 */
namespace Shared.Source.Platform
{
    public interface ISecureStore
    {
        void SetStringWithBiometricsLock(string key, string value);

        void SetString(string key, string value);

        string GetString(string key);

        void RemoveString(string key);
    }
}
