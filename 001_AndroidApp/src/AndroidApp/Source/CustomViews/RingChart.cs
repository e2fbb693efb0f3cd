/*
 * Custom view that draws a ring chart. Each data point's Value is an arc sweep in degrees, laid
 * clockwise from the top. Every frame, SetDims derives the center and radius from the canvas, and
 * SetCenterClip limits drawing to the band between the radius and the radius minus the ring width.
 * Arcs are drawn as pie wedges that the clip trims into ring segments. When a spacer width is set,
 * a second pass draws lines at the segment boundaries. Ring width, spacer width and spacer colour
 * come from XML attributes.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidApp.Source.CustomViews
{
    /// <summary>
    /// Register fixes the Java class name under which layouts refer to this view.
    /// </summary>
    [Register("com.veldania.employeemobileapp.RingChart")]
    public class RingChart : View
    {
        /// <summary>
        /// Values are not normalised, so they must sum to 360 to close the ring; for example, 90
        /// and 270 fill one quarter and three quarters.
        /// </summary>
        protected List<Data> _dataPoints;
        /// <summary>
        /// The value 5 survives only with the constructors that skip Init; Init sets it to 0 when
        /// the attribute is absent.
        /// </summary>
        private int _ringWidth = 5;
        private float _arcStart;
        private int _centerX;
        private int _centerY;
        private int _radius;
        private int _spacerWidth;
        private Color _spacerColor;

        /// <summary>
        /// This constructor and the next one do not read attributes, so the spacer width stays 0
        /// and no spacers are drawn.
        /// </summary>
        protected RingChart(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public RingChart(Context context) : base(context)
        {
        }

        public RingChart(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public RingChart(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(attrs);
        }

        public RingChart(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            Init(attrs);
        }

        /// <summary>
        /// The list reference is kept rather than copied, so later changes to it appear at the next
        /// redraw.
        /// </summary>
        public void SetDataPoints(List<Data> dataPoints)
        {
            _dataPoints = dataPoints;
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (canvas != null) DrawChart(canvas);
            base.OnDraw(canvas);
        }

        private void Init(IAttributeSet attrs)
        {
            // The styled attributes must be recycled, which the finally block does even if reading
            // fails.
            var styledAttrs = Context?.ObtainStyledAttributes(attrs, Resource.Styleable.RingChart, 0, 0);
            try
            {
                var ringWidth = styledAttrs?.GetDimension(Resource.Styleable.RingChart_ringWidth, 0);
                var spacerWidth = styledAttrs?.GetDimension(Resource.Styleable.RingChart_spacerWidth, 0);
                // GetDimension yields pixels, which are truncated to int. Without ringWidth this
                // is 0, the inner circle equals the outer one, the clip is empty and nothing is
                // visible.
                _ringWidth = ringWidth != null ? (int) ringWidth.GetValueOrDefault() : 0;
                _spacerWidth = spacerWidth != null ? (int) spacerWidth.GetValueOrDefault() : 0;
                _spacerColor = styledAttrs?.GetColor(Resource.Styleable.RingChart_spacerColor, Color.Transparent) ?? Color.Transparent;
            }
            finally
            {
                styledAttrs?.Recycle();
            }
        }

        private void DrawChart(Canvas canvas)
        {
            SetDims(canvas);
            SetCenterClip(canvas);
            if (_dataPoints == null) return;
            // Canvas angles start at 3 o'clock and grow clockwise, so -90 is 12 o'clock.
            _arcStart = -90f;
            _dataPoints.ForEach(it => { DrawDataPoint(it, canvas); });

            // Spacers are drawn after every arc so they overlay the borders. The start angle is
            // reset so the same angles are replayed.
            if (_spacerWidth <= 0) return;
            _arcStart = -90f;
            _dataPoints.ForEach(it => { DrawSpacer(it, canvas); });
        }

        private void SetCenterClip(Canvas canvas)
        {
            var outer = new Path();
            outer.AddCircle(_centerX, _centerY, _radius, Path.Direction.Cw);
            var inner = new Path();
            inner.AddCircle(_centerX, _centerY, _radius - _ringWidth, Path.Direction.Cw);
            var result = new Path();
            // The outer circle minus the inner circle leaves a ring, and the clip confines every
            // later draw to it.
            result.InvokeOp(outer, inner, Path.Op.Difference);
            canvas.ClipPath(result);
        }

        /// <summary>
        /// Non-positive values are skipped and do not advance the angle. useCenter true draws a
        /// full wedge, which the clip trims to the ring.
        /// </summary>
        private void DrawDataPoint(Data dataPoint, Canvas canvas)
        {
            if (dataPoint.Value <= 0) return;
            var bounds = GetPaddedBounds();
            var paint = new Paint
            {
                Color = dataPoint.Color
            };
            canvas.DrawArc(bounds, _arcStart, dataPoint.Value, true, paint);
            _arcStart += dataPoint.Value;
        }

        /// <summary>
        /// The angle is advanced before drawing, so each line marks the end of its segment. With
        /// values 90 and 270 the lines fall at 0 degrees (3 o'clock) and 270 degrees (12 o'clock).
        /// The line runs from the center to 10 px past the radius, and the clip trims it to the
        /// ring band.
        /// </summary>
        private void DrawSpacer(Data dataPoint, Canvas canvas)
        {
            if (dataPoint.Value <= 0) return;
            _arcStart += dataPoint.Value;
            var pointX = _centerX + (_radius + 10) * Math.Cos((_arcStart / 360) * 2 * Math.PI);
            var pointY = _centerY + (_radius + 10) * Math.Sin((_arcStart / 360) * 2 * Math.PI);
            var paint = new Paint
            {
                Color = _spacerColor,
                StrokeWidth = _spacerWidth
            };
            canvas.DrawLine(_centerX, _centerY, (float) pointX, (float) pointY, paint);
        }

        /// <summary>
        /// The center comes from the full canvas, but the radius comes from the padded size. For
        /// example, a 400x300 canvas with 10 px of padding on each side gives 380x280, a radius of
        /// 140 and a center of (200,150).
        /// </summary>
        private void SetDims(Canvas canvas)
        {
            _centerX = canvas.Width / 2;
            _centerY = canvas.Height / 2;
            var width = canvas.Width - (PaddingStart + PaddingEnd);
            var height = canvas.Height - (PaddingTop + PaddingBottom);
            var smaller = width < height ? width : height;
            _radius = smaller / 2;
        }

        private RectF GetPaddedBounds()
        {
            return new RectF(_centerX - _radius, _centerY - _radius, _centerX + _radius, _centerY + _radius);
        }

        public struct Data
        {
            public float Value;
            public Color Color;
        }
    }
}
