/*
 * Shows a sub-category row's name and sets the row's accessibility description from an
 * AssetSubCategory.
 */
using System.Reactive.Disposables;
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using static Android.Views.View;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class SubCategoryViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _name;

        public static SubCategoryViewHolder Inflate(ViewGroup parent)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.asset_list_sub_category, parent, false);
            return new SubCategoryViewHolder(itemView);
        }

        private SubCategoryViewHolder(View itemView) : base(itemView)
        {
            _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.category_name);
        }

        public void BindToItemData(IAssetListItem data)
        {
            // Any other item type returns early and leaves the text from an earlier bind on the
            // reused view.
            if (!(data is AssetSubCategory subCategory)) return;

            _name.Text = subCategory.CategoryName;
            // The accessibility label is set on the whole row, not on the name text alone.
            ItemView.ContentDescription = subCategory.AccessibilityLabel;
        }
    }
}
