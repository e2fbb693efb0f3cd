// Stand-in for Android.Util: Log (to the device log), Base64 (Android's line wrapping), DisplayMetrics and IAttributeSet.
using System;
using System.Text;
using Android.Runtime;
using AndroidStandIn;

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            Device.WriteLog(level, tag, msg);
            return msg?.Length ?? 0;
        }
    }

    public enum Base64Flags
    {
        Default = 0
    }

    public static class Base64
    {
        // As on Android, Default wraps lines at 76 characters and ends with a newline.
        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            var text = Convert.ToBase64String(input);
            var wrapped = new StringBuilder();
            for (var i = 0; i < text.Length; i += 76)
            {
                wrapped.Append(text, i, Math.Min(76, text.Length - i)).Append('\n');
            }
            return wrapped.ToString();
        }

        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }

        public int WidthPixels { get; set; }
    }

    // The attributes of a layout element (the inflater hands its own set to view constructors).
    public interface IAttributeSet : IJavaObject
    {
    }
}
