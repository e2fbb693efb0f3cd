/*
 * Shows a sub-category row of the all-funds list. Inflate builds the holder from its layout, and
 * BindToItemData writes the sub-category's name into its single text view. Items that are not a
 * SubCategory are ignored and leave the previous text in place.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.AllFundsList;

namespace AndroidApp.Source.App.AssetAllocation.AllFundsList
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

        public void BindToItemData(IAllFundsListItem data)
        {
            if (!(data is SubCategory subCategory)) return;

            _name.Text = subCategory.Name;
        }
    }
}
