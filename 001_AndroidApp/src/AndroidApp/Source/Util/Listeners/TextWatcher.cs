/*
 * Wraps Android's three text-change callbacks in optional Actions; any Action left null is
 * skipped, and arguments pass through unchanged.
 */
using System;
using Android.Text;

namespace AndroidApp.Source.Util.Listeners
{
    public class TextWatcher : Java.Lang.Object, ITextWatcher
    {
        private readonly Action<IEditable> _after;
        private readonly Action<Java.Lang.ICharSequence, int, int, int> _before;
        private readonly Action<Java.Lang.ICharSequence, int, int, int> _onChanged;

        public TextWatcher(
            Action<IEditable> after = null,
            Action<Java.Lang.ICharSequence, int, int, int> before = null,
            Action<Java.Lang.ICharSequence, int, int, int> onChanged = null)
        {
            _after = after;
            _before = before;
            _onChanged = onChanged;
        }

        public void AfterTextChanged(IEditable s)
        {
            _after?.Invoke(s);
        }

        /// <summary>
        /// The third int is the length of text about to be replaced and the fourth the length
        /// replacing it.
        /// </summary>
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            _before?.Invoke(s, start, count, after);
        }

        /// <summary>
        /// Same order of meaning as the before callback: the third int is the replaced length and
        /// the fourth the new length, both counted from start.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            _onChanged?.Invoke(s, start, before, count);
        }
    }
}
