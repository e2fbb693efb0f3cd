// Stand-in for Android.Webkit.WebView: keeps the HTML it is given; its page text is the HTML without markup.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Text;

namespace Android.Webkit
{
    [Register("android/webkit/WebView")]
    public class WebView : ViewGroup
    {
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal string Html { get; private set; }

        internal string PageText => Html == null ? null : HtmlCompat.FromHtml(Html, HtmlCompat.FromHtmlModeLegacy).ToString();

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Html = data;
        }
    }
}
