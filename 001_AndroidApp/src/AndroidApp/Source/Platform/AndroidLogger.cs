/*
 * Forwards error and debug messages to the Android log under the given tag.
 */
using Android.Util;
using Shared.Source.Platform;

namespace AndroidApp.Source.Platform;

public class Logger : ILogger
{
    public void Error(string tag, string message)
    {
        Android.Util.Log.Error(tag, message);
    }

    public void Debug(string tag, string message)
    {
        Android.Util.Log.Debug(tag, message);
    }
}
