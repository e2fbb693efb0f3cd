/*
 * Dims the dashboard root view with a translucent overlay and leaves a clear hole over one
 * highlighted card, then dismisses the highlight when a tap starts and ends outside that card.
 * AttachToView must run first. It defers creating the OverlayDrawable until the root can be
 * measured, and until then Highlight and UnHighlight do nothing. Highlight collapses the app bar
 * and hands the card to the drawable. The drawable repaints an off-screen bitmap on each Draw.
 * HandleTouchEvent passes motion events to the drawable. When it reports an outside tap, it runs
 * the dismiss callback, unhighlights, and returns true.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Google.Android.Material.Card;
using Google.Android.Material.AppBar;
using ICardHighlighter = AndroidApp.Source.App.Dashboard.Cards.ICardHighlighter;
using Android.OS;
using AndroidX.Core.View;

namespace AndroidApp.Source.App.Dashboard.CardItems
{
    public class CardHighlighter : ICardHighlighter
    {
        /// <summary>
        /// Paints the whole bitmap in the overlay color and then erases the container's rectangle
        /// from it, so the highlighted card shows through undimmed.
        /// </summary>
        private sealed class OverlayDrawable : ColorDrawable
        {
            internal bool IsSelected { private get; set; }

            private View _container;
            private readonly View _root;
            private readonly Color _overlayColor;

            private readonly Bitmap _background;
            private readonly Paint _srcPaint;

            /// <summary>
            /// Set on each Down event and read on the later events of the same gesture, so only a
            /// gesture that begins outside the card can dismiss.
            /// </summary>
            private bool _eventStartIsInsideSelection;

            public OverlayDrawable(View root, int overlayColor)
            {
                _root = root;
                _overlayColor = new Color(overlayColor);

                _srcPaint = new Paint(PaintFlags.AntiAlias)
                {
                    Color = Color.White
                };
                _srcPaint.SetStyle(Paint.Style.Fill);
                // DstOut removes destination pixels wherever this paint draws, so drawing the
                // rectangle makes that area transparent instead of painting it white.
                _srcPaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.DstOut));

                // Sized once from the root's measured size. This is why construction is posted in
                // AttachToView, after the root has been laid out.
                _background = Bitmap.CreateBitmap(root.MeasuredWidth, root.MeasuredHeight, Bitmap.Config.Argb8888);

                var left = (int) _root.GetX();
                var top = (int) _root.GetY();
                var right = left + _root.MeasuredWidth;
                var bottom = top + _root.MeasuredHeight;
                // Bounds use the root's own position, so the overlay covers exactly the root.
                SetBounds(left, top, right, bottom);
            }

            public override void Draw(Canvas canvas)
            {
                base.Draw(canvas);

                // Cleared every frame so a hole or dim layer from the previous frame never
                // lingers, for example after UnHighlight.
                _background.EraseColor(Color.Transparent);

                if (IsSelected)
                {
                    var backgroundCanvas = new Canvas(_background);
                    backgroundCanvas.DrawColor(_overlayColor);

                    if (_container != null)
                    {
                        var containerLocation = new int[2];
                        _container.GetLocationOnScreen(containerLocation);
                        var rootLocation = new int[2];
                        _root.GetLocationOnScreen(rootLocation);
                        // Converts the container's screen position into the root's coordinates; a
                        // card at screen (40, 600) inside a root at screen (0, 200) gives left 40,
                        // top 400.
                        var left = containerLocation[0] - rootLocation[0];
                        var top = containerLocation[1] - rootLocation[1];
                        var right = left + _container.MeasuredWidth;
                        var bottom = top + _container.MeasuredHeight;

                        var toolbarBottom = GetToolbarBottomY(_root) - rootLocation[1];

                        // The top is clamped to the toolbar's bottom, so the hole never cuts into
                        // the toolbar when the card is partly scrolled under it.
                        var rectangle = new Rect(left, Math.Max(toolbarBottom, top), right, bottom);

                        // If the whole card sits above the toolbar's bottom edge (say
                        // toolbarBottom 150, card bottom 120), no hole is drawn and the screen
                        // stays fully dimmed.
                        var isTopAboveToolbar = bottom <= toolbarBottom;
                        if (!isTopAboveToolbar && _container.IsLaidOut)
                        {
                            backgroundCanvas.DrawRect(rectangle, _srcPaint);
                        }
                    }
                }

                // When nothing is selected the bitmap is fully transparent, so the overlay draws
                // nothing visible.
                canvas.DrawBitmap(_background, 0, 0, null);
            }

            internal void SetHighlightView(View view)
            {
                _container = view;
            }

            /// <summary>
            /// Returns true only for the Up event of a gesture whose Down landed outside the
            /// selected card; it returns false whenever nothing is selected or no card is set.
            /// </summary>
            internal bool TouchIsOutsideSelection(MotionEvent e)
            {
                if (_container == null)
                {
                    return false;
                }

                if (!IsSelected)
                {
                    return false;
                }

                // A Down never dismisses; it only records where the gesture began.
                if (e.Action == MotionEventActions.Down)
                {
                    _eventStartIsInsideSelection = PointIsInsideSelection((int) e.RawX, (int) e.RawY);
                    return false;
                }

                //  if the touch event started in the selection, there's no point in checking
                if (_eventStartIsInsideSelection)
                {
                    return false;
                }

                // Move and other intermediate events are ignored, so a drag is judged only by
                // where it is released.
                var isTouchUp = e.Action == MotionEventActions.Up;
                if (!isTouchUp)
                {
                    return false;
                }

                return !PointIsInsideSelection((int) e.RawX, (int) e.RawY);
            }

            /// <summary>
            /// Returns the toolbar's bottom edge in screen coordinates, or 0 when the layout has no
            /// toolbar; in that case the clamp in Draw has no effect for a root below the screen
            /// top.
            /// </summary>
            private int GetToolbarBottomY(View root)
            {
                var toolbar = root.FindViewById(Resource.Id.dashboard_toolbar);
                if (toolbar == null)
                {
                    return 0;
                }

                var toolbarLocation = new int[2];
                toolbar.GetLocationOnScreen(toolbarLocation);

                return toolbarLocation[1] + toolbar.MeasuredHeight;
            }

            /// <summary>
            /// Hit test in raw screen coordinates, matching MotionEvent.RawX/RawY. Left and top
            /// edges are excluded and right and bottom are included: with left 40 and width 300, x
            /// = 40 is outside and x = 340 is inside.
            /// </summary>
            private bool PointIsInsideSelection(int x, int y)
            {
                if (_container == null)
                {
                    return false;
                }

                if (!IsSelected)
                {
                    return false;
                }

                var containerLocation = new int[2];
                _container.GetLocationOnScreen(containerLocation);
                var left = containerLocation[0];
                var top = containerLocation[1];
                var right = left + _container.MeasuredWidth;
                var bottom = top + _container.MeasuredHeight;

                var isHorizontallyInRange = left < x && x <= right;
                var isVerticallyInRange = top < y && y <= bottom;

                return isHorizontallyInRange && isVerticallyInRange;
            }
        }

        private readonly AppBarLayout _appBarLayout;
        private OverlayDrawable _drawable;
        private readonly View _rootView;
        private Action _onDismiss;

        public CardHighlighter(View rootView)
        {
            _rootView = rootView;
            // The app bar is looked up once, from the view passed to the constructor, and is
            // collapsed on each Highlight.
            _appBarLayout = _rootView.FindViewById<AppBarLayout>(Resource.Id.dashboard_appbar_layout);
        }

        public void SetDismissAction(Action onDismiss)
        {
            _onDismiss = onDismiss;
        }

        public void AttachToView(View rootView)
        {
            // The root is set to a hardware layer before the overlay drawable is added to it.
            rootView.SetLayerType(LayerType.Hardware, null);
            // Post defers creation until after layout, because OverlayDrawable reads MeasuredWidth
            // and MeasuredHeight; until this runs, _drawable stays null.
            rootView.Post(() =>
            {
                _drawable = new OverlayDrawable(rootView, 0x7F000000);
                rootView.Overlay.Add(_drawable);
            });
        }

        public void Highlight(View view)
        {
            if (_drawable == null)
            {
                return;
            }

            // Collapsing the app bar makes more of the screen available to the highlighted card.
            _appBarLayout.SetExpanded(false);
            _drawable.SetHighlightView(view);
            _drawable.IsSelected = true;
        }

        /// <summary>
        /// Clears the selection and also hides the soft keyboard, using the focused view's window
        /// token or the root's when nothing has focus.
        /// </summary>
        public void UnHighlight()
        {
            if (_drawable == null)
            {
                return;
            }

            _drawable.SetHighlightView(null);
            _drawable.IsSelected = false;

            var focusedView = _rootView.FindFocus() ?? _rootView;

            var imm = (InputMethodManager) _rootView.Context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(focusedView.WindowToken, HideSoftInputFlags.None);
        }

        public bool HandleTouchEvent(MotionEvent e)
        {
            // With no drawable attached yet, every event is reported as not dismissing.
            var dismiss = _drawable?.TouchIsOutsideSelection(e) ?? false;
            if (dismiss)
            {
                // The dismiss callback runs before UnHighlight clears the selection and hides the
                // keyboard.
                _onDismiss?.Invoke();
                UnHighlight();
            }

            return dismiss;
        }
    }
}
