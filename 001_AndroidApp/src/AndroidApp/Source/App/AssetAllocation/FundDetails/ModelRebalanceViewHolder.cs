/*
 * Shows a model's last and next rebalance, each as a title and a date. Inflate builds the holder
 * from its layout, and the constructor keeps the four text views and the root view. BindToItemData
 * copies four strings from a ModelRebalanceRow into them. It also puts the row's accessibility
 * label on the root, so the whole row is described by one label.
 */
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.FundDetails;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails
{
    public class ModelRebalanceViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _lastDate;
        private readonly AppCompatTextView _lastTitle;
        private readonly AppCompatTextView _nextDate;
        private readonly AppCompatTextView _nextTitle;
        private readonly View _parentView;

        public static ModelRebalanceViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.fund_detail_model_rebalance, parent, false);
            return new ModelRebalanceViewHolder(view);
        }

        private ModelRebalanceViewHolder(View itemView) : base(itemView)
        {
            _lastDate = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundRebalanceParamsLastDate);
            _lastTitle = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundRebalanceParamsLastTitle);
            _nextDate = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundRebalanceParamsNextDate);
            _nextTitle = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundRebalanceParamsNextTitle);
            _parentView = itemView;
        }

        public void BindToItemData(IFundDetailsListItem data)
        {
            // Any other item type returns early and leaves the previous texts in place.
            if (!(data is ModelRebalanceRow modelRebalanceRow))
            {
                return;
            }

            _lastDate.Text = modelRebalanceRow.LastRebalanceDate;
            _lastTitle.Text = modelRebalanceRow.LastRebalanceTitle;
            _nextDate.Text = modelRebalanceRow.NextRebalanceDate;
            _nextTitle.Text = modelRebalanceRow.NextRebalanceTitle;
            // Set on the root item view rather than on each text, so the row carries one
            // description covering all four values.
            _parentView.ContentDescription = modelRebalanceRow.AccessiblityLabel;
        }
    }
}
