/*
 * An edit text that lets a caller see key events before the input method handles them, plus an
 * extension that turns a released Back key into a keyboard-closed callback.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.Widget;

namespace AndroidApp.Source.CustomViews;

[Register("com.veldania.employeemobileapp.EditTextWithKeyboardListener")]
public class EditTextWithKeyboardListener : AppCompatEditText
{
    private Func<Keycode, KeyEvent, bool> _onKeyPreIme;

    protected EditTextWithKeyboardListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    public EditTextWithKeyboardListener(Context context) : base(context) { }
    public EditTextWithKeyboardListener(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public EditTextWithKeyboardListener(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

    public void SetKeyListener(Func<Keycode, KeyEvent, bool> onKeyPreIme)
    {
        // The view holds only one callback, so each call replaces the previous one.
        _onKeyPreIme = onKeyPreIme;

    }
        
    public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
    {
        // A callback returning true consumes the event; false, or no callback, passes the event to
        // the base handling.
        if (_onKeyPreIme?.Invoke(keyCode, e) == true)
            return true;

        return base.OnKeyPreIme(keyCode, e);
    }
}

public static class EditTextWithKeyboardListenerExtensions
{
    public static void SetKeyboardClosedListener(this EditTextWithKeyboardListener editText, Action onClose)
    {
        editText.SetKeyListener((Keycode c, KeyEvent e) =>
        {
            if (c == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                onClose();
            }
            
            // Returns false so the Back key still reaches the base handling after onClose runs.
            return false;
        });
    }
}
