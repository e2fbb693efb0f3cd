// Stand-in for AndroidX.Core's compat helpers: colours and drawables from resources, the main executor, tinting and HTML text.
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Java.Lang;
using Java.Util.Concurrent;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);

        public static IExecutor GetMainExecutor(Context context) => new MainExecutor();

        private sealed class MainExecutor : Java.Lang.Object, IExecutor
        {
            public void Execute(IRunnable command) => Looper.MainLooper.Post(command.Run);
        }
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        public static int GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColor(id, theme);
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.Tint = tint;
    }
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        public const int FromHtmlModeLegacy = 0;

        // The text of the HTML: line and paragraph breaks kept, tags dropped, entities decoded.
        public static ISpanned FromHtml(string source, int flags)
        {
            // The flags are ignored and the result has no styling spans, unlike the library, which
            // keeps bold, links and similar markup as spans.
            var text = Regex.Replace(source ?? "", @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</(p|div|h\d|li)>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = Regex.Replace(Regex.Replace(text, @" *\n *", "\n"), @"\n{3,}", "\n\n");
            return new SpannableString(WebUtility.HtmlDecode(text).Trim());
        }
    }
}
