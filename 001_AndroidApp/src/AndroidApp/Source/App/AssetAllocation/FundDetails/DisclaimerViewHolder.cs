/*
 * Shows every disclaimer of a fund as one block of text, with a blank line between each one. The
 * row gets its own accessibility label.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using Shared.Source.App.AssetAllocation.FundDetails;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails {
    public class DisclaimerViewHolder : RecyclerView.ViewHolder {
        private readonly AppCompatTextView _disclaimerText;

        public static DisclaimerViewHolder Inflate(ViewGroup parent) {
            var view = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.disclaimers_list_item, parent, false);
            return new DisclaimerViewHolder(view);
        }

        private DisclaimerViewHolder(View itemView) : base(itemView) {
            _disclaimerText = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_disclaimersText);
        }

        public void BindToItemData(IFundDetailsListItem data) {
            if (!(data is DisclaimersRow disclaimerData)) return;

            // Joining with two CRLF pairs leaves an empty line between disclaimers. For example,
            // ["A","B"] becomes "A", a blank line, then "B". An empty list gives an empty string.
            _disclaimerText.Text = string.Join("\r\n\r\n", disclaimerData.Disclaimers);
            _disclaimerText.ContentDescription = disclaimerData.AccessibilityLabel;
        }
    }
}
