/*
 * Always returns the Android argument of Select and ignores the iOS one.
 */
using Shared.Source.Platform;

namespace AndroidApp.Source.Platform;

public class PlatformSelector :IPlatformSelector
{
    public T Select<T>(T android, T ios)
    {
        return android;
    }
}
