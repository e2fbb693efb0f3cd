/*
 * Drives a bottom sheet that has a positive and a negative button and a shadow view, all found
 * inside a given layout. The sheet starts collapsed with zero peek height, so it stays fully
 * hidden until ShowBottomBar(true) expands it. The shadow's visibility records whether the bar
 * should be shown. ShowBottomBar sets it, and every sheet state change re-applies it, so a state
 * the sheet reaches by itself is pushed back to what the shadow says. Button texts and click
 * handlers are set from outside and can be cleared.
 */
using System;
using Android.Animation;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util.Listeners;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;

namespace AndroidApp.Source.App
{
    public class BottomSheetView
    {
        private readonly ConstraintLayout _bottomSheet;
        private readonly View _shadow;
        private readonly MaterialButton _positiveButton;
        private readonly MaterialButton _negativeButton;
        private readonly BottomSheetBehavior _bottomSheetBehavior;

        public BottomSheetView(View view)
        {
            _shadow = view.FindViewById<View>(Resource.Id.bottomSheetShadow);

            _bottomSheet = view.FindViewById<ConstraintLayout>(Resource.Id.bottomSheet);

            _positiveButton = _bottomSheet.FindViewById<MaterialButton>(Resource.Id.bottomSheetPositiveButton);
            _negativeButton = _bottomSheet.FindViewById<MaterialButton>(Resource.Id.bottomSheetNegativeButton);

            _shadow.Visibility = ViewStates.Gone;

            _bottomSheetBehavior = BottomSheetBehavior.From(_bottomSheet);
            // The callback's expanded flag is ignored and the target comes from the shadow. A user
            // dragging a shown sheet down is therefore sent back to expanded.
            _bottomSheetBehavior.AddBottomSheetCallback(new Callback(expanded => ShowBottomBar(_shadow.Visibility == ViewStates.Visible)));
            // Zero peek height means the collapsed state shows nothing of the sheet.
            _bottomSheetBehavior.PeekHeight = 0;
            _bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
        }

        public void SetPositiveButtonText(string text)
        {
            _positiveButton.Text = text;
        }

        public void SetNegativeButtonText(string text)
        {
            _negativeButton.Text = text;
        }

        /// <summary>
        /// Each call replaces the previous listeners, and ClearButtonHandlers removes them so the
        /// actions are no longer held.
        /// </summary>
        public void SetButtonHandlers(Action positiveHandler, Action negativeHandler)
        {
            _positiveButton.SetOnClickListener(new ViewClickListener(positiveHandler));
            _negativeButton.SetOnClickListener(new ViewClickListener(negativeHandler));
        }

        public void ClearButtonHandlers()
        {
            _positiveButton.SetOnClickListener(null);
            _negativeButton.SetOnClickListener(null);
        }
        public void EnableButtons(bool enable)
        {
            _positiveButton.Enabled = enable;
            _negativeButton.Enabled = enable;
        }
        public void ShowBottomBar(bool show)
        {
            _shadow.Visibility = show ? ViewStates.Visible : ViewStates.Gone;

            // Posted to the view's queue, so the state change runs after the current work, not
            // inside the state callback that called this method.
            _bottomSheet.Post(() => { _bottomSheetBehavior.State = show ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed; });
        }

        class Callback : BottomSheetBehavior.BottomSheetCallback
        {
            private readonly Action<bool> _onStateChanged;

            public Callback(Action<bool> onStateChanged)
            {
                _onStateChanged = onStateChanged;
            }

            public override void OnSlide(View bottomSheet, float slideOffset)
            {
            }

            public override void OnStateChanged(View bottomSheet, int newState)
            {
                // True only for StateExpanded; dragging, settling and collapsed all report false.
                _onStateChanged(newState == BottomSheetBehavior.StateExpanded);
            }
        }
    }
}
