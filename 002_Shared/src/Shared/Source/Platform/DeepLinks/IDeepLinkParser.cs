/*
 * Contract for parsing deep-link URLs; parsed data reaches subscribers through an observable
 * stream.
 */
using System;

namespace Shared.Source.Platform.DeepLinks
{
    public interface IDeepLinkData
    {
    }

    public enum Action
    {
        None,
        Login
    }

    public interface IDeepLinkParser
    {
        IObservable<IDeepLinkData> DeepLinkDataReceived { get; }

        bool ParseUrl(string url);
    }
}
