/*
 * Contract that reports the app's version string and build number.
 */
namespace Shared.Source.Platform
{
    public interface IVersionProvider
    {
        string GetAppVersion();

        string GetBuildNumber();
    }
}
