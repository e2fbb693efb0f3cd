/*
 * Parses incoming app URLs and publishes recognised deep links: ParseUrl checks the app scheme,
 * maps the URI host to an Action and, for Login, pushes a LoginDeepLinkData with the username
 * through DeepLinkDataReceived. The bool result says only whether the URL was handled, and the
 * data itself reaches callers through the observable.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;

namespace Shared.Source.Platform.DeepLinks
{
    public class LoginDeepLinkData : IDeepLinkData
    {
        public string Username;
    }

    public class DeepLinkParser : IDeepLinkParser
    {
        private const string AppScheme = "employeemobileapp";
        private const string UsernameParameter = "username";
        private readonly Subject<IDeepLinkData> _deepLinkDataReceived = new Subject<IDeepLinkData>();

        public IObservable<IDeepLinkData> DeepLinkDataReceived => _deepLinkDataReceived;

        public bool ParseUrl(string url)
        {
            Uri uri;
            try
            {
                uri = new Uri(url);
            }
            catch (Exception)
            {
                return false;
            }

            if (uri.Scheme != AppScheme) return false;
            var action = GetDeepLinkActionFromUri(uri);
            switch (action)
            {
                case Action.Login:
                    // Pairs are split on ';', a part without '=' is dropped, the first of
                    // duplicate keys wins, and a value containing '=' keeps only its first piece,
                    // so 'username=a=b' yields 'a'.
                    var keyValParams = uri.Query.TrimStart('?')
                        .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(part => part.Split('='))
                        .Where(split => split.Length > 1)
                        .GroupBy(split => split[0])
                        .ToDictionary(group => group.Key, group => group.First()[1]);
                    var loginData = new LoginDeepLinkData();
                    if (keyValParams.ContainsKey(UsernameParameter))
                    {
                        // Uri.Query keeps percent-encoding, so the value is unescaped here;
                        // without the parameter Username stays null, yet the link still counts as
                        // handled.
                        loginData.Username = Uri.UnescapeDataString(keyValParams[UsernameParameter]);
                    }

                    _deepLinkDataReceived.OnNext(loginData);
                    return true;
                default:
                    return false;
            }
        }

        private Action GetDeepLinkActionFromUri(Uri uri)
        {
            if (uri.Host.Length <= 1) return Action.None;
            // Only the first character is uppercased, so host 'login' becomes 'Login' and matches
            // Action.Login.
            var actionString = $"{char.ToUpper(uri.Host[0])}{uri.Host.Substring(1)}";
            return Enum.TryParse(actionString, out Action action) ? action : Action.None;
        }
    }
}
