/*
 * Shows a share-count row as a title and a value text, with one accessibility label on the root.
 * It uses its own layout but the same title and value view ids as PriceViewHolder. BindToItemData
 * copies the title, the share count and the label from a SharesRow.
 */
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.FundDetails;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails
{
    public class SharesViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _titleTextView;
        private readonly AppCompatTextView _valueTextView;
        private readonly View _parentView;
        
        public static SharesViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.fund_detail_shares_row, parent, false);
            return new SharesViewHolder(view);
        }

        private SharesViewHolder(View itemView) : base(itemView)
        {
            _titleTextView = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetailTitle);
            _valueTextView = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetailValue);
            _parentView = itemView;
        }

        public void BindToItemData(IFundDetailsListItem data)
        {
            // Any other item type returns early and leaves the previous texts in place.
            if(!(data is SharesRow sharesRow)) return;
            _titleTextView.Text = sharesRow.Title;
            _valueTextView.Text = sharesRow.SharesCount;
            _parentView.ContentDescription = sharesRow.AccessiblityLabel;
        }
    }
}
