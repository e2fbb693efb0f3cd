using Android.Content;

namespace AndroidApp.Source.Util
{
    public static class CustomTabsHelper
    {
        private const string ActionCustomTabsConnection = "android.support.customtabs.action.CustomTabsService";

        // The package of the browser that would open web links when it can host a custom tab, else null.
        public static string GetPackageNameToUse(Context context)
        {
            // Any web URL works here. It only finds which app opens links by default.
            var browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.example.com"));
            var packageName = context.PackageManager.ResolveActivity(browserIntent, 0)?.ActivityInfo?.PackageName;
            if (packageName == null) return null;

            var serviceIntent = new Intent(ActionCustomTabsConnection).SetPackage(packageName);
            // The default browser qualifies only if it offers the custom tabs service.
            return context.PackageManager.QueryIntentServices(serviceIntent, 0).Count > 0 ? packageName : null;
        }
    }
}
