/*
 * Formats text as it is typed. Each edit passes the before and after text to the formatter, and
 * the result is written back through SetText, which detaches the watcher so the write does not
 * retrigger formatting.
 */
using System;
using Android.Widget;

namespace AndroidApp.Source.CustomViews
{
    public class TextFormatWrapper<T> : TextChangedWrapper<T> where T : TextView
    {
        public TextFormatWrapper(T view) : base(view)
        {
        }

        public void AddListener(Func<string, string,string> formatter)
        {
            base.AddListener((before, after) =>
            {
                var formattedText = formatter(before, after);
                SetText(formattedText);
            });
        }
    }
}
