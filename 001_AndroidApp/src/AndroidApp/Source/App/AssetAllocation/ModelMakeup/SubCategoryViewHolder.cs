/*
 * Shows a subcategory header row in the model makeup list: its name, an accessibility label on the
 * whole row, and a divider tinted in the category's color. Inflate returns null if the inflater or
 * the inflated view is null.
 */
using AndroidApp.Source.App.Investments;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Shared.Source.App.AssetAllocation.ModelMakeup;
using Shared.Source.Util;

namespace AndroidApp.Source.App.AssetAllocation.ModelMakeup {
    public class SubCategoryViewHolder : RecyclerView.ViewHolder {
        private readonly AppCompatTextView _name;
        private readonly View _divider; 
        private readonly View _content;

        public static SubCategoryViewHolder Inflate(ViewGroup parent) {
            var view = LayoutInflater.From(parent.Context)
                ?.Inflate(Resource.Layout.sub_category_list_item, parent, false);
            if (view != null) {
                return new SubCategoryViewHolder(view);
            }
            return null;
        }

        private SubCategoryViewHolder(View itemView) : base(itemView) {
            _content = itemView;
            _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.tool_textSubCategory_nameText);
            _divider = itemView.FindViewById<View>(Resource.Id.textSubCategory_divider);
        }

        // Data Binding 
        public void BindToItemData(IModelMakeupListItem data) {
            if (!(data is SubCategory subCategory)) return;

            _name.Text = subCategory.Name;
            _content.ContentDescription = subCategory.AccessibilityLabel;
            // The color enum maps to a resource id and then to a color, using the same
            // RingChartAdapter helpers that TopCategoryViewHolder uses for its title color.
            var colorId = RingChartAdapter.MapEnumToColorId(subCategory.CategoryColor);
            var color = RingChartAdapter.MapColorIdToColor(colorId, _divider.Context);
            // A new ColorDrawable is set as the divider background on each bind, replacing the
            // previous color.
            var colorDrawable = new ColorDrawable(color);
            _divider.Background = colorDrawable;
        }
    }
}
