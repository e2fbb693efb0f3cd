/*
 * Reports the adapter position of the view a SnapHelper would snap to. The callback runs only when
 * that position differs from the last one reported. The Behavior chosen at construction sets when
 * this check happens: on every scroll delta, or only once scrolling settles to idle.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace AndroidApp.Source.Util.Listeners
{
    public class SnapOnScrollListener : RecyclerView.OnScrollListener
    {
        public enum Behavior
        {
            NotifyOnScroll,
            NotifyOnScrollStateIdle
        }

        private readonly Action<int> _onSnapPositionChange;
        private SnapHelper _snapHelper;
        private Behavior _behavior;
        /// <summary>
        /// Starting at NoPosition means the first check that finds a snap view always reports. A
        /// later NoPosition, such as when the snap view disappears, is also reported once.
        /// </summary>
        private int _previousSnapPosition = RecyclerView.NoPosition;

        public SnapOnScrollListener(SnapHelper snapHelper, Behavior behavior, Action<int> snapPositionChange)
        {
            _snapHelper = snapHelper;
            _behavior = behavior;
            _onSnapPositionChange = snapPositionChange;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            if (_behavior == Behavior.NotifyOnScroll)
            {
                maybeNotifySnapPositionChange(recyclerView);
            }
        }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);

            if (_behavior == Behavior.NotifyOnScrollStateIdle && newState == RecyclerView.ScrollStateIdle)
            {
                maybeNotifySnapPositionChange(recyclerView);
            }
        }

        private void maybeNotifySnapPositionChange(RecyclerView recyclerView)
        {
            // Goes through SnapHelperExtensions.GetSnapPosition, which yields NoPosition when
            // there is no layout manager or no snap view.
            var snapPosition = _snapHelper.GetSnapPosition(recyclerView);
            var snapPositionChanged = _previousSnapPosition != snapPosition;
            if (snapPositionChanged)
            {
                _onSnapPositionChange?.Invoke(snapPosition);
                // Stored only after the callback returns, so if the callback throws, the same
                // position is reported again on the next check.
                _previousSnapPosition = snapPosition;
            }
        }
    }
}
