// Stand-in for Android.Content.Res: Resources (display metrics, dimensions, colours, drawables) and TypedArray over a layout element's attributes.
using Android.Graphics.Drawables;
using Android.Util;
using AndroidStandIn;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        private Resources()
        {
        }

        public static Resources System { get; } = new Resources();

        /// <summary>
        /// The width is fixed at 1080 pixels here, while Android reports the screen's real size.
        /// </summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics
        {
            Density = ResourceTable.Density,
            WidthPixels = 1080
        };

        public float GetDimension(int id) => ResourceTable.Dimension(id);

        /// <summary>
        /// The theme is ignored here; Android uses it to resolve themed colour resources.
        /// </summary>
        public int GetColor(int id, Theme theme) => ResourceTable.Color(id);

        public Drawable GetDrawable(int id) => new Drawable { ResourceId = id };

        public class Theme : Java.Lang.Object
        {
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }

    // The values of a styleable's attributes on one element; indexes are positions in the styleable array.
    public class TypedArray : Java.Lang.Object
    {
        private readonly XmlAttributeSet _attrs;
        private readonly int[] _styleable;

        internal TypedArray(XmlAttributeSet attrs, int[] styleable)
        {
            _attrs = attrs;
            _styleable = styleable;
        }

        public float GetDimension(int index, float defValue) => Raw(index) is string raw ? ResourceTable.ParseDimension(raw) : defValue;

        public Android.Graphics.Color GetColor(int index, int defValue) => new Android.Graphics.Color(Raw(index) is string raw ? ResourceTable.ParseColor(raw) : defValue);

        public Drawable GetDrawable(int index)
        {
            var raw = Raw(index);
            if (raw == null)
            {
                return null;
            }
            if (raw.StartsWith("@drawable/") || raw.StartsWith("@mipmap/"))
            {
                return new Drawable { ResourceId = ResourceTable.Value("Drawable", raw.Substring(raw.IndexOf('/') + 1)) };
            }
            return new ColorDrawable(new Android.Graphics.Color(ResourceTable.ParseColor(raw)));
        }

        public void Recycle()
        {
        }

        private string Raw(int index)
        {
            var name = _attrs == null || _styleable == null ? null : ResourceTable.StyleableAttributeName(_styleable, index);
            if (name == null)
            {
                return null;
            }
            return name.StartsWith("android_") ? _attrs.Get(name.Substring(8)) : _attrs.GetCustom(name);
        }
    }
}
