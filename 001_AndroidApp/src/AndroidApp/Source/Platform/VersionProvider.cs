/*
 * Reads this app's package info once at construction, then returns its version name and its
 * version code as text. Flags 0 request no extra package details.
 */
using Android.Content;
using Android.Content.PM;
using Shared.Source.Platform;

namespace AndroidApp.Source.Platform;

public class VersionProvider : IVersionProvider
{
    private readonly PackageInfo? _appInfo;

    public VersionProvider(Context context)
    {
        _appInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
    }

    public string GetAppVersion()
    {
        return _appInfo.VersionName;
    }

    public string GetBuildNumber()
    {
        return _appInfo.VersionCode.ToString();
    }
}
