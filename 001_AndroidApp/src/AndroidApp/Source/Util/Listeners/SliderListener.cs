/*
 * Adapts a SeekBar change listener to three optional Actions: user-made progress changes, touch
 * start and touch release.
 */
using System;
using Android.Widget;

namespace AndroidApp.Source.Util.Listeners
{
    public class SliderListener : Java.Lang.Object, SeekBar.IOnSeekBarChangeListener
    {
        private readonly Action<int> _onProgressChanged;
        private readonly Action _onTouchUp;
        private readonly Action _onTouchDown;

        public SliderListener(Action<int> onProgressChanged = null, Action onTouchDown = null, Action onTouchUp = null)
        {
            _onProgressChanged = onProgressChanged;
            _onTouchDown = onTouchDown;
            _onTouchUp = onTouchUp;
        }

        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            // Progress set from code arrives with fromUser false and is dropped, so setting the
            // SeekBar's progress programmatically does not echo back into onProgressChanged.
            if (fromUser)
            {
                _onProgressChanged?.Invoke(progress);
            }
        }

        /// <summary>
        /// Start of tracking maps to onTouchDown and stop to onTouchUp; the constructor takes
        /// onTouchDown before onTouchUp.
        /// </summary>
        public void OnStartTrackingTouch(SeekBar seekBar)
        {
            _onTouchDown?.Invoke();
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
            _onTouchUp?.Invoke();
        }
    }
}
