// Stand-in for Android.Widget's TextView, EditText and Button: the text is kept, and setting it notifies the text watchers and TextChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidStandIn;
using Java.Lang;

namespace Android.Widget
{
    [Register("android/widget/TextView")]
    public class TextView : View
    {
        private readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        private string _text = "";
        private ICharSequence _formatted = new Java.Lang.String("");
        private EventWatcher _events;
        private IOnEditorActionListener _editorActionListener;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs is XmlAttributeSet a)
            {
                Text = ResourceTable.ResolveText(a.Get("text")) ?? "";
                Hint = ResourceTable.ResolveText(a.Get("hint"));
                if (a.Get("maxLines") is string maxLines)
                {
                    SetMaxLines(int.Parse(maxLines));
                }
            }
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            add => Events.Changed += value;
            remove => Events.Changed -= value;
        }

        public string Text
        {
            get => _text;
            set => SetText(new Java.Lang.String(value), BufferType.Normal);
        }

        public string Hint { get; set; }

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public int MaxLines { get; private set; } = int.MaxValue;

        // Lines of the text as written (nothing lays it out on a screen width).
        public int LineCount => _text.Split('\n').Length;

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        private EventWatcher Events
        {
            get
            {
                if (_events == null)
                {
                    _events = new EventWatcher(this);
                    _watchers.Add(_events);
                }
                return _events;
            }
        }

        public int Length() => _text.Length;

        public void SetText(ICharSequence text, BufferType type)
        {
            var before = _text;
            var after = text?.ToString() ?? "";
            foreach (var watcher in _watchers.ToList())
            {
                watcher.BeforeTextChanged(_formatted, 0, before.Length, after.Length);
            }
            _text = after;
            // The type argument is ignored, so only an EditText holds an Editable here; Android's
            // TextView also wraps the text as spannable or editable when Spannable or Editable is
            // asked for.
            _formatted = this is EditText ? new Editable(after) : text ?? new Java.Lang.String("");
            SelectionStart = SelectionEnd = System.Math.Min(SelectionEnd, after.Length);
            foreach (var watcher in _watchers.ToList())
            {
                watcher.OnTextChanged(_formatted, 0, before.Length, after.Length);
            }
            var editable = _formatted as IEditable ?? new Editable(after);
            foreach (var watcher in _watchers.ToList())
            {
                watcher.AfterTextChanged(editable);
            }
        }

        public void SetTextColor(Color color) => CurrentTextColor = color;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);

        public void RemoveTextChangedListener(ITextWatcher watcher) => _watchers.Remove(watcher);

        public void SetOnEditorActionListener(IOnEditorActionListener l) => _editorActionListener = l;

        // The keyboard's action key (done, go, next...) pressed in this field.
        public void OnEditorAction(ImeAction actionCode) => _editorActionListener?.OnEditorAction(this, actionCode, null);

        public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e) => false;

        internal void Select(int start, int stop)
        {
            SelectionStart = start;
            SelectionEnd = stop;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }

        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        // Raises TextChanged, as Xamarin's event does through a text watcher.
        private sealed class EventWatcher : Java.Lang.Object, ITextWatcher
        {
            private readonly TextView _view;
            public EventHandler<TextChangedEventArgs> Changed;

            public EventWatcher(TextView view)
            {
                _view = view;
            }

            public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
            {
            }

            public void OnTextChanged(ICharSequence s, int start, int before, int count) => Changed?.Invoke(_view, new TextChangedEventArgs(s, start, before, count));

            public void AfterTextChanged(IEditable s)
            {
            }
        }
    }

    [Register("android/widget/EditText")]
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Focusable = true;
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Focusable = true;
        }

        public void SetSelection(int index) => SetSelection(index, index);

        public void SetSelection(int start, int stop)
        {
            if (start < 0 || stop > Length())
            {
                throw new IndexOutOfBoundsException("setSpan (" + start + " ... " + stop + ") ends beyond length " + Length());
            }
            Select(start, stop);
        }
    }

    [Register("android/widget/Button")]
    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Clickable = true;
        }
    }
}

namespace Java.Lang
{
    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message) : base(message)
        {
        }
    }
}
