/*
 * Wraps a TextView so that one listener receives the text before and after each edit. SetText
 * writes text without triggering that listener and keeps the cursor at the same distance from the
 * end.
 */
using System;
using Android.Widget;
using AndroidApp.Source.Util.Listeners;

namespace AndroidApp.Source.CustomViews
{
    public class TextChangedWrapper<T> where T : TextView
    {
        public readonly T TextView;
        private TextWatcher _watcher;
        private string _beforeEdit;

        public TextChangedWrapper(T view)
        {
            TextView = view;
        }

        public void AddListener(Action<string, string> onChanged)
        {
            // The before-change callback stores the old text, and the after-change callback passes
            // both texts on.
            _watcher = new TextWatcher(s => { onChanged(_beforeEdit, s.ToString()); }, (s, start, count, after) => _beforeEdit = s.ToString());
            TextView.AddTextChangedListener(_watcher);
        }

        public void RemoveListener()
        {
            TextView.RemoveTextChangedListener(_watcher);
        }

        public void SetText(string text)
        {
            // The watcher is detached while writing, so a programmatic update is not reported as
            // an edit.
            TextView.RemoveTextChangedListener(_watcher);
            UpdateText(TextView, text);
            TextView.AddTextChangedListener(_watcher);
        }

        private static void UpdateText(T view, string text)
        {
            // The cursor keeps its distance from the end, clamped at 0. For example, with "abc"
            // and the cursor at 3, the distance is 0, so after setting "abcd" the cursor goes to
            // 4.
            var cursorPosition = view.Length() - view.SelectionEnd;
            view.Text = text;
            cursorPosition = view.Length() - cursorPosition;
            cursorPosition = cursorPosition < 0 ? 0 : cursorPosition;
            if (view is EditText editText) editText.SetSelection(cursorPosition);
        }
    }
}
