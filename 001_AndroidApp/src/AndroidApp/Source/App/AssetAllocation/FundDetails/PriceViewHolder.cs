/*
 * Shows a price row: a title, an as-of date subtitle, and the price as styled text. It uses the
 * generic fund_detail_row layout. Inflate builds the holder, the constructor keeps the three text
 * views and the root, and BindToItemData fills them from a PriceRow. The row's accessibility label
 * is set on the root, so the row reads as one item.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.FundDetails;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails
{
    public class PriceViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _titleTextView;
        private readonly AppCompatTextView _priceTextView;
        private readonly AppCompatTextView _asOfDateTextView;
        private readonly View _parentView;
        
        public static PriceViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.fund_detail_row, parent, false);
            return new PriceViewHolder(view);
        }

        private PriceViewHolder(View itemView) : base(itemView)
        {
            _titleTextView = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetailTitle);
            _asOfDateTextView = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetailSubtitle);
            _priceTextView = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetailValue);
            _parentView = itemView;
        }

        public void BindToItemData(IFundDetailsListItem data)
        {
            // Any other item type returns early and leaves the previous values shown.
            if(!(data is PriceRow priceRow)) return;
            _titleTextView.Text = priceRow.Title;
            _asOfDateTextView.Text = priceRow.AsOfDateLabel;
            // The price is converted to a spannable string and set with the Spannable buffer type,
            // so the TextView keeps its spans.
            _priceTextView.SetText(priceRow.Price.ToSpannableString(), TextView.BufferType.Spannable);
            _parentView.ContentDescription = priceRow.AccessiblityLabel;
        }
    }
}
