// Stand-in for Android.Net.Uri: a parsed URI (scheme, host, query) that prints as the text it came from.
using System;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;
        private readonly System.Uri _uri;

        private Uri(string text)
        {
            _text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out _uri);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _uri?.Scheme ?? (_text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')) : null);

        public string Host => string.IsNullOrEmpty(_uri?.Host) ? null : _uri.Host;

        public string Query => _uri?.Query.TrimStart('?');

        public override string ToString() => _text;
    }
}
