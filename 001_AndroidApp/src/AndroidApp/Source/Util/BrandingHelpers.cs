/*
 * Maps a BrandIdentifier enum value to an IBrand, a bundle of Android resource ids: a brand color,
 * its dark variant, a full-size image drawable, a text color and an accessibility name that views
 * can apply. MapBrand uses a switch expression to pick each brand's color and image ids. The first
 * listed identifier and any unlisted value fall back to Default. Every brand built here, Default
 * included, shares the same text color resource; only the color and image ids differ. Default and
 * each mapped case build a new Brand on every call, so callers never share an instance.
 */
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using Shared.Source.Util;

namespace AndroidApp.Source.Util
{
    public class BrandingHelper : IBrandingHelper
    {
        /// <summary>
        /// The accessibility name comes from AccessibilityString() on the identifier passed in. The
        /// fallback arm instead returns Default, which reports the first case's identifier string
        /// even for an unlisted value.
        /// </summary>
        public IBrand MapBrand(BrandIdentifier brandIdentifier)
        {
            return brandIdentifier switch
            {
                BrandIdentifier.Central_1st_Financial => Default,
                BrandIdentifier.Valvolix_Mutual_Group => new Brand(Resource.Color.cmg_brand,
                    Resource.Color.cmg_brand_dark, Resource.Drawable.img_cmg_full, Resource.Color.brand_deep_blue,
                    brandIdentifier.AccessibilityString()),
                BrandIdentifier.Insurance_Center => new Brand(Resource.Color.ic_brand, Resource.Color.ic_brand_dark,
                    Resource.Drawable.img_ic_full, Resource.Color.brand_deep_blue,
                    brandIdentifier.AccessibilityString()),
                BrandIdentifier.Norvino_1st_Financial => new Brand(Resource.Color.b1f_brand,
                    Resource.Color.b1f_brand_dark, Resource.Drawable.img_b1f_full, Resource.Color.brand_deep_blue,
                    brandIdentifier.AccessibilityString()),
                BrandIdentifier.Valvolix_Family_Insurance => new Brand(Resource.Color.cfi_brand, Resource.Color.cfi_brand_dark,
                    Resource.Drawable.img_cfi_full, Resource.Color.brand_deep_blue,
                    brandIdentifier.AccessibilityString()),
                BrandIdentifier.Selvonia_Valley_Insurance => new Brand(Resource.Color.cvi_brand,
                    Resource.Color.cvi_brand_dark, Resource.Drawable.img_cvi_full, Resource.Color.brand_deep_blue,
                    brandIdentifier.AccessibilityString()),
                BrandIdentifier.Mid_Coast => new Brand(Resource.Color.mid_coast_brand,
                    Resource.Color.mid_coast_brand_dark, Resource.Drawable.img_mid_coast_full,
                    Resource.Color.brand_deep_blue, brandIdentifier.AccessibilityString()),
                 BrandIdentifier.JALVAREX => new Brand(
                     Resource.Color.jalvarex_brand, Resource.Color.jalvarex_brand_dark, Resource.Drawable.img_jalvarex_full,
                     Resource.Color.brand_deep_blue, brandIdentifier.AccessibilityString()),
                BrandIdentifier.Bravivo_Federal => new Brand(Resource.Color.af_brand, Resource.Color.af_brand_dark,
                    Resource.Drawable.img_af_full, Resource.Color.brand_deep_blue,
                    brandIdentifier.AccessibilityString()),
                BrandIdentifier.AlmeVio_Federal => new Brand(Resource.Color.tf_brand, Resource.Color.tf_brand_dark,
                    Resource.Drawable.img_tf_full, Resource.Color.brand_deep_blue,
                    brandIdentifier.AccessibilityString()),
                BrandIdentifier.Insurance_Pros => new Brand(Resource.Color.ip_brand, Resource.Color.ip_brand_dark,
                    Resource.Drawable.img_ip_full, Resource.Color.brand_deep_blue,
                    brandIdentifier.AccessibilityString()),
                _ => Default,
            };
        }

        /// <summary>
        /// Expression-bodied property, so each read constructs a fresh Brand; two reads are never
        /// the same object.
        /// </summary>
        public IBrand Default => new Brand(
            Resource.Color.cif_brand, Resource.Color.cif_brand_dark, Resource.Drawable.img_cif_full,
            Resource.Color.brand_deep_blue, BrandIdentifier.Central_1st_Financial.AccessibilityString());

        /// <summary>
        /// Holds integer resource ids from the generated Resource class, not resolved colors or
        /// drawables, so they must be looked up against a Context before use. The constructor is
        /// internal, so code outside this assembly gets instances only through MapBrand or Default.
        /// </summary>
        public class Brand : IBrand
        {
            public int ColorResource { get; }
            
            public int ColorResourceDark { get; }

            public int ImageResource { get; }
            
            /// <summary>
            /// TextColor is the only settable member, so a consumer can override it after mapping.
            /// Because every lookup builds a new Brand, that change stays with the one instance.
            /// </summary>
            public int TextColor { get; set; }
            
            public string AccessibilityBrandName { get; }

            internal Brand(int color, int colorDark, int image, int textColor, string accessibilityBrandName)
            {
                ColorResource = color;
                ColorResourceDark = colorDark;
                ImageResource = image;
                TextColor = textColor;
                AccessibilityBrandName = accessibilityBrandName;
            }
        }
    }
}
