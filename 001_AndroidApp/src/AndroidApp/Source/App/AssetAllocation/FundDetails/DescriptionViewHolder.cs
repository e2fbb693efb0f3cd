/*
 * Shows a fund's description in an expandable SeeMoreTextView, with an optional separator below
 * it. Each bind sets the text and the expanded and collapsed button captions. It also wires the
 * button to the row's see-more action and sets the separator's visibility.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using AndroidApp.Source.CustomViews;
using Shared.Source.App.AssetAllocation.FundDetails;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails {
    public class DescriptionViewHolder : RecyclerView.ViewHolder {
        private readonly SeeMoreTextView _descriptionText;
        private readonly View _divider;

        public static DescriptionViewHolder Inflate(ViewGroup parent) {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.description_list_item, parent, false);
            return new DescriptionViewHolder(view);
        }

        private DescriptionViewHolder(View itemView) :base(itemView) {
            _descriptionText = itemView.FindViewById<SeeMoreTextView>(Resource.Id.fundDetails_fundDescriptionText);
            _divider = itemView.FindViewById<View>(Resource.Id.fundDetails_descriptionSeparator);
        }

        public void BindToItemData(IFundDetailsListItem data) {
            if (!(data is FundDescription descriptionData)) return;

            // The text is set before the button is configured, so the line-count check in the next
            // steps works on the current description.
            _descriptionText.SetText(descriptionData.Description);
            _descriptionText.SetButtonText(descriptionData.ExpandedButtonText, descriptionData.CollapsedButtonText);
            // The view's callback passes a bool, which is ignored here. Any press calls
            // OnSeeMorePressed on the item that was bound.
            _descriptionText.SetButtonListener((bool _) => descriptionData.OnSeeMorePressed());
            _descriptionText.EnableButtonIfLineCountGreaterThanThree(descriptionData.ShouldShowButton);
            // Gone, not Invisible, is used when the separator is hidden, so it takes up no space
            // in the layout.
            _divider.Visibility = descriptionData.ShouldShowSeparator ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
