// Stand-in for Android.Widget's image views, compound buttons, progress and seek bars and the plain layouts: they keep their state and fire their listeners.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    [Register("android/widget/ImageView")]
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public Drawable Drawable { get; private set; }

        public int ImageLevel { get; private set; }

        public Color? ColorFilter { get; private set; }

        public void SetImageResource(int resId) => Drawable = Context.GetDrawable(resId);

        public void SetImageLevel(int level) => ImageLevel = level;

        public void SetColorFilter(Color color) => ColorFilter = color;
    }

    [Register("android/widget/ImageButton")]
    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Clickable = true;
            Focusable = true;
        }
    }

    // A button with a checked state; clicking toggles it, and each change fires CheckedChange.
    public abstract class CompoundButton : Button
    {
        private bool _checked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _checked = (attrs as XmlAttributeSet)?.Get("checked") == "true";
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    [Register("android/widget/Switch")]
    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/ProgressBar")]
    public class ProgressBar : View
    {
        private int _progress;

        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            var a = attrs as XmlAttributeSet;
            Max = int.TryParse(a?.Get("max"), out var max) ? max : 100;
            Min = int.TryParse(a?.Get("min"), out var min) ? min : 0;
            _progress = int.TryParse(a?.Get("progress"), out var progress) ? progress : 0;
        }

        /// <summary>
        /// Setting Max or Min here neither moves the current progress nor fires a refresh, whereas
        /// Android's setMax and setMin pull the progress into the new range.
        /// </summary>
        public int Max { get; set; } = 100;

        public int Min { get; set; }

        public Drawable ProgressDrawable { get; set; }

        public int Progress
        {
            get => _progress;
            set => SetProgress(value, false, false);
        }

        public void SetProgress(int progress, bool animate) => SetProgress(progress, false, animate);

        internal void SetProgress(int progress, bool fromUser, bool animate)
        {
            progress = Math.Clamp(progress, Min, Math.Max(Min, Max));
            if (progress == _progress)
            {
                return;
            }
            _progress = progress;
            OnProgressRefresh(progress, fromUser);
        }

        internal virtual void OnProgressRefresh(int progress, bool fromUser)
        {
        }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Thumb { get; private set; } = new Drawable();

        public void SetThumb(Drawable thumb) => Thumb = thumb;
    }

    [Register("android/widget/SeekBar")]
    public class SeekBar : AbsSeekBar
    {
        private IOnSeekBarChangeListener _listener;

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => _listener = l;

        // A user's drag: touch down, move to the value, lift.
        internal void SlideTo(int progress)
        {
            _listener?.OnStartTrackingTouch(this);
            SetProgress(progress, true, false);
            _listener?.OnStopTrackingTouch(this);
        }

        internal override void OnProgressRefresh(int progress, bool fromUser) => _listener?.OnProgressChanged(this, progress, fromUser);

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);

            void OnStartTrackingTouch(SeekBar seekBar);

            void OnStopTrackingTouch(SeekBar seekBar);
        }
    }

    [Register("android/widget/FrameLayout")]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

    }

    [Register("android/widget/LinearLayout")]
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

    }

    [Register("android/widget/HorizontalScrollView")]
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
