/*
 * Shows the stock price row of the fund details list: last close price, 52-week high, 52-week low
 * and an as-of date. Each figure has its own title and value view. The constructor looks up all of
 * these views once, and the row's root view is kept as well. On each bind, the titles and date are
 * set as plain text, and the three values are set as spannable text so their formatting shows. The
 * whole row then gets one accessibility label.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util;
using Shared.Source.App.AssetAllocation.FundDetails;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails {
    public class CompanyStockPriceViewHolder : RecyclerView.ViewHolder {
        private readonly AppCompatTextView _priceTitle;
        private readonly AppCompatTextView _priceValue;
        private readonly AppCompatTextView _highTitle;
        private readonly AppCompatTextView _highValue;
        private readonly AppCompatTextView _lowTitle;
        private readonly AppCompatTextView _lowValue;
        private readonly AppCompatTextView _asOfDate;
        private readonly View _parentView;

        public static CompanyStockPriceViewHolder Inflate(ViewGroup parent) {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.stock_price_list_item, parent, false);
            return new CompanyStockPriceViewHolder(view);
        }

        /// <summary>
        /// The root item view is kept so that bind can set one content description for the entire
        /// row.
        /// </summary>
        private CompanyStockPriceViewHolder(View itemView) : base(itemView) {
            _parentView = itemView;
            _priceTitle = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_lastClosePriceTitle);
            _priceValue = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_lastClosePrice);
            _highTitle = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_52wkHighTitle);
            _highValue = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_52wkHigh);
            _lowTitle = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_52wkLowTitle);
            _lowValue = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_52wkLow);
            _asOfDate = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_lastClosePriceAsOf);
        }

        public void BindToItemData(IFundDetailsListItem data) {
            // Items of any other type are skipped without error. The holder then keeps its
            // previous contents.
            if (!(data is CompanyStockPriceRow priceRow)) return;

            _priceTitle.Text = priceRow.PriceTitle;
            // Each value goes through ToSpannableString and is set with BufferType.Spannable, so
            // its styling survives. The titles are plain strings.
            _priceValue.SetText(priceRow.Price.ToSpannableString(), TextView.BufferType.Spannable);

            _highTitle.Text = priceRow.HighTitle;
            _highValue.SetText(priceRow.HighValue.ToSpannableString(), TextView.BufferType.Spannable);

            _lowTitle.Text = priceRow.LowTitle;
            _lowValue.SetText(priceRow.LowValue.ToSpannableString(), TextView.BufferType.Spannable);
            _asOfDate.Text = priceRow.AsOfDate;
            // The label is set on the root view, so a screen reader reads the row as one unit
            // instead of reading each text view.
            _parentView.ContentDescription = priceRow.AccessibilityLabel;
        }
    }
}
