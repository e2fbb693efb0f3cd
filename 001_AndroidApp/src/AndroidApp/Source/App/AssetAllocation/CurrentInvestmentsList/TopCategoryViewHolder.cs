/*
 * Binds a top-category row of the current-investments list from an AssetTopCategory: its name,
 * percentage, a colored underline and its tap handling. The underline color goes through
 * RingChartAdapter's mapping from enum to color resource and from resource to color. The item's
 * OnPressed is set as the row's click action on every bind.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidApp.Source.App.Investments;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.List;
using static Android.Views.View;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class TopCategoryViewHolder : RecyclerView.ViewHolder 
    {
        private readonly AppCompatTextView _name;
        private readonly AppCompatTextView _percent;
        private readonly View _container;
        private readonly View _underline;

        public static TopCategoryViewHolder Inflate(ViewGroup parent)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.asset_list_top_category, parent, false);
            return new TopCategoryViewHolder(itemView);
        }

        private TopCategoryViewHolder(View itemView) : base(itemView)
        {
            // The root view is kept as the container, so the click, the context and the row
            // description all apply to the whole row.
            _container = itemView;
            _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.category_name);
            _percent = itemView.FindViewById<AppCompatTextView>(Resource.Id.percent);
            _underline = itemView.FindViewById(Resource.Id.underline);
        }

        public void BindToItemData(IAssetListItem data)
        {
            // Items that are not top categories return early, leaving the previous bind's values
            // in place.
            if (!(data is AssetTopCategory topCategory)) return;

            _name.Text = topCategory.LongName;
            _percent.Text = topCategory.PercentValue;

            var colorId = RingChartAdapter.MapEnumToColorId(topCategory.CategoryColor);
            var chartColor = RingChartAdapter.MapColorIdToColor(colorId, _container.Context);
            // A new ColorDrawable is made on each bind from the resolved color.
            var drawable = new ColorDrawable(chartColor);

            _underline.Background = drawable;

            _container.ContentDescription = topCategory.CategorySectionHeaderAssessiblityLabel;
            // The name text carries the list automation identifier as its content description,
            // separate from the row's accessibility label.
            _name.ContentDescription = topCategory.GetListAutomationIdentifier();
            _container.SetOnClickListener(new ViewClickListener(topCategory.OnPressed));
        }
    }
}
