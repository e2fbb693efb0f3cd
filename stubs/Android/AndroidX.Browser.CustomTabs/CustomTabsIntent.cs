// Stand-in for AndroidX.Browser.CustomTabs: a custom tab is a VIEW intent for the browser (the device reports it).
using Android.Content;

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.SetData(url);
            context.StartActivity(Intent);
        }

        public sealed class Builder : Java.Lang.Object
        {
            public Builder SetToolbarColor(int color) => this;

            public CustomTabsIntent Build() => new CustomTabsIntent(new Intent(Intent.ActionView));
        }
    }
}
