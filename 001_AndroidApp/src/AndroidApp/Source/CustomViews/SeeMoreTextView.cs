/*
 * Compound view that inflates a text, a toggle button and a fade overlay, and shows the text
 * collapsed to three lines. Clicking the button flips between collapsed and expanded. Switch sets
 * the line limit, the button label and the fade visibility, then reports the new state to the
 * listener. EnableButtonIfLineCountGreaterThanThree defers its line count check by posting to the
 * text view, so it runs after the text has been laid out. EnableButton and SetButtonText assume
 * Init found the child views.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using Shared.Source.Util.Extensions;
using Xamarin.Essentials;

namespace AndroidApp.Source.CustomViews
{
    [Register("com.veldania.employeemobileapp.SeeMoreTextView")]
    public class SeeMoreTextView : ConstraintLayout
    {
        private const int MaxLinesCollapsed = 3;
        private AppCompatTextView _text;
        private AppCompatButton _button;
        private View _fade;
        /// <summary>
        /// Starts collapsed, matching the three-line limit set in Init.
        /// </summary>
        private bool _isExpanded;
        private Action<bool> _onClickListener;
        private string _expandedButtonText;
        private string _collapsedButtonText;

        public SeeMoreTextView(Context context) : base(context)
        {
            Init(null);
        }

        /// <summary>
        /// Init runs here too, without attributes, so only the default colours apply.
        /// </summary>
        protected SeeMoreTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init(null);
        }

        public SeeMoreTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public SeeMoreTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            Init(attrs);
        }

        /// <summary>
        /// Showing the button collapses the text. Hiding it expands the text fully, so nothing is
        /// cut off without a way to reveal it. Both paths invoke the listener through Switch.
        /// </summary>
        public void EnableButton(bool enable)
        {
            if (enable)
            {
                _button.Visibility = ViewStates.Visible;
                _isExpanded = false;
                Switch(_isExpanded);
            }
            else
            {
                _button.Visibility = ViewStates.Gone;
                _isExpanded = true;
                Switch(_isExpanded);
            }
        }

        public void SetText(string text)
        {
            _text.Text = text;
            // The whole view is hidden for null or empty text.
            Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
        }

        public int GetLineCount()
        {
            return _text.LineCount;
        }

        /// <summary>
        /// The threshold is MaxLinesCollapsed. When enable is false, the button is hidden without
        /// measuring anything.
        /// </summary>
        public void EnableButtonIfLineCountGreaterThanThree(bool enable)
        {
            if (!enable)
            {
                EnableButton(false);
                return;
            }

            // The line count is only meaningful once the text has been laid out. Posting to the
            // view, then queueing on the main thread, delays the check past the current layout
            // pass.
            _text.Post(new Java.Lang.Runnable(() => MainThread.BeginInvokeOnMainThread(() =>
            {
                var lines = GetLineCount();
                EnableButton(lines > MaxLinesCollapsed);
            })));
        }

        /// <summary>
        /// When no collapsed label is given, both states share the expanded label. The label for
        /// the current state is applied at once.
        /// </summary>
        public void SetButtonText(string expandedText, string collapsedText = null)
        {
            _expandedButtonText = expandedText;
            _collapsedButtonText = collapsedText ?? expandedText;
            _button.Text = _isExpanded ? _expandedButtonText : _collapsedButtonText;
        }

        /// <summary>
        /// The listener receives the new expanded state, both on clicks and when EnableButton
        /// changes state.
        /// </summary>
        public void SetButtonListener(Action<bool> listener)
        {
            _onClickListener = listener;
        }

        private void Init(IAttributeSet attrs)
        {
            // The layout is inflated into this view. If that fails, the fields stay null and all
            // setup is skipped.
            if (!(Inflate(Context, Resource.Layout.see_more_text_view, this) is View view))
                return;
            _text = view.FindViewById<AppCompatTextView>(Resource.Id.seeMoreTextViewText);
            _button = view.FindViewById<AppCompatButton>(Resource.Id.seeMoreTextViewButton);
            _fade = view.FindViewById(Resource.Id.seeMoreTextViewFade);

            _button?.SetOnClickListener(new ViewClickListener(OnClick));
            _text?.SetMaxLines(MaxLinesCollapsed);

            var styledAttrs = Context?.ObtainStyledAttributes(attrs, Resource.Styleable.SeeMoreTextView, 0, 0);
            if (styledAttrs == null) return;

            try
            {
                // Blue is the fallback for both the text colour and the button colour.
                var defaultColor = ContextCompat.GetColor(Context, Resource.Color.blue);
                var textBackground = styledAttrs.GetDrawable(Resource.Styleable.SeeMoreTextView_textBackground);
                var buttonBackground = styledAttrs.GetDrawable(Resource.Styleable.SeeMoreTextView_buttonBackground);
                var textColor = styledAttrs.GetColor(Resource.Styleable.SeeMoreTextView_textColor, defaultColor);
                var buttonColor = styledAttrs.GetColor(Resource.Styleable.SeeMoreTextView_buttonColor, defaultColor);
                textBackground?.Let(drawable => { _text.Background = drawable; });
                _text?.SetTextColor(textColor);
                buttonBackground?.Let(drawable => { _button.Background = drawable; });
                _button?.SetTextColor(buttonColor);
                // NoHideDescendants hides the button and its children from accessibility services.
                _button.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
            }
            finally
            {
                styledAttrs.Recycle();
            }
        }

        private void OnClick()
        {
            _isExpanded = !_isExpanded;
            Switch(_isExpanded);
        }

        /// <summary>
        /// int.MaxValue removes the line limit. Invisible hides the fade while keeping its layout
        /// space.
        /// </summary>
        private void Switch(bool isExpanded)
        {
            _text.SetMaxLines(isExpanded ? int.MaxValue : MaxLinesCollapsed);
            _button.Text = isExpanded ? _expandedButtonText : _collapsedButtonText;
            _fade.Visibility = isExpanded ? ViewStates.Invisible : ViewStates.Visible;
            _onClickListener?.Invoke(isExpanded);
        }
    }
}
