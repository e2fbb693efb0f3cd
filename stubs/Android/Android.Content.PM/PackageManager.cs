// Stand-in for Android.Content.PM: the package manager's package info (from the app's manifest) and the manifest enums.
using System.Collections.Generic;
using AndroidStandIn;

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2
    }

    public enum Permission
    {
        Granted = 0
    }

    public class PackageManager : Java.Lang.Object
    {
        // The app's own activity that takes the intent; nothing else is installed on the stand-in device.
        public ResolveInfo ResolveActivity(Intent intent, int flags)
        {
            var activity = ActivityManager.Resolve(intent);
            return activity == null ? null : new ResolveInfo {ActivityInfo = new ActivityInfo {PackageName = Device.PackageName}};
        }

        // The services that take the intent: the app declares none, and nothing else is installed.
        public IList<ResolveInfo> QueryIntentServices(Intent intent, int flags) => new List<ResolveInfo>();

        /// <summary>
        /// packageName is ignored, so any name gives the app's own info, where Android throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            int.TryParse(ResourceTable.ManifestAttribute("versionCode", ResourceTable.AndroidNs), out var versionCode);
            return new PackageInfo
            {
                VersionName = ResourceTable.ManifestAttribute("versionName", ResourceTable.AndroidNs) ?? "1.0",
                VersionCode = versionCode > 0 ? versionCode : 1
            };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }
}
