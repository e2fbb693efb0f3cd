// Stand-in for Android.Graphics.Drawables: drawables that keep their bounds, colour, tint and resource id, and draw nothing.
using Android.Content.Res;
using Android.Graphics;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; } = new Rect();

        public virtual int IntrinsicHeight => -1;

        // The drawable resource it was loaded from (0 for drawables made in code).
        internal int ResourceId { get; set; }

        internal int? Tint { get; set; }

        public virtual void Draw(Canvas canvas)
        {
        }

        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }

        public virtual void SetTintList(ColorStateList tint)
        {
            Tint = null;
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class InsetDrawable : Drawable
    {
        public InsetDrawable(Drawable drawable, int inset)
        {
            Drawable = drawable;
            Inset = inset;
        }

        public Drawable Drawable { get; }

        public int Inset { get; }
    }
}

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
    }
}
