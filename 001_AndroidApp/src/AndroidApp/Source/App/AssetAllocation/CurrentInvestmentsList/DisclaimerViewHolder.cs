/*
 * Shows the disclaimer row of the current-investments list. Inflate builds the row, the
 * constructor caches the text and shadow views, and BindToItemData copies an AssetDisclaimer's
 * text and accessibility label onto them.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.List;
using static Android.Resource;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class DisclaimerViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _disclaimerText;
        private readonly View _shadow;

        public static DisclaimerViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.investments_disclaimer_list_item, parent, false);
            return new DisclaimerViewHolder(view);
        }

        private DisclaimerViewHolder(View itemView) : base(itemView)
        {
            _disclaimerText = itemView.FindViewById<AppCompatTextView>(Resource.Id.disclaimerText);
            _shadow = itemView.FindViewById<View>(Resource.Id.shadow);
        }

        /// <summary>
        /// Anything other than an AssetDisclaimer is ignored. A hidden shadow is Gone rather than
        /// Invisible, so it takes no space. The adapter asks for the shadow when the next item
        /// starts a top category.
        /// </summary>
        public void BindToItemData(IAssetListItem data, bool showShadow)
        {
            if (data is not AssetDisclaimer item)
            {
                return;
            }

            _disclaimerText.Text = item.DisclaimerText;
            ItemView.ContentDescription = item.DisclaimerAssessibilityString;
            _shadow.Visibility = showShadow ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
