using Android.Content;

namespace AndroidApp.Source.Util
{
    public static class CustomTabsHelper
    {
        // The package of the browser that would open web links, or null when there is none to host a custom tab.
        public static string GetPackageNameToUse(Context context)
        {
            var browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.example.com"));
            return context.PackageManager.ResolveActivity(browserIntent, 0)?.ActivityInfo?.PackageName;
        }
    }
}
