/*
 * Binds a links row to two buttons and the separator line between them. Inflate builds the holder
 * from its layout, and the constructor looks up the three views once. BindToItemData then fills
 * them from a LinksRow on every bind. A button gets its link text and click action only when its
 * flag is set, and is hidden with Gone otherwise. The separator appears only when both buttons
 * show.
 */
using Android.Views;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.FundDetails;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails
{
    public class FundDetailLinksViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatButton _view_fact_sheet_button;
        private readonly AppCompatButton _view_prospectus_button;
        private readonly View _view_separator;

        /// <summary>
        /// The last argument is false because RecyclerView attaches the item view itself; the
        /// parent is passed only so the layout parameters are resolved against it.
        /// </summary>
        public static FundDetailLinksViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.fund_detail_links, parent, false);
            return new FundDetailLinksViewHolder(view);
        }

        private FundDetailLinksViewHolder(View itemView) : base(itemView)
        {
            _view_fact_sheet_button = itemView.FindViewById<AppCompatButton>(Resource.Id.fundFactSheetButton);
            _view_prospectus_button = itemView.FindViewById<AppCompatButton>(Resource.Id.fundProspectusButton);
            _view_separator = itemView.FindViewById<View>(Resource.Id.fundLinksSeparator);
        }

        public void BindToItemData(IFundDetailsListItem data)
        {
            // Any other item type returns before touching the views, so they keep whatever an
            // earlier bind set.
            if (!(data is LinksRow linksRow))
            {
                return;
            }
            
            // A hidden button is not given new text or a new listener, so it keeps those from an
            // earlier bind; Gone below keeps it off screen.
            if (linksRow.ShowFactSheet)
            {
                _view_fact_sheet_button.Text = linksRow.Link1;
                _view_fact_sheet_button.SetOnClickListener(new ViewClickListener(() => linksRow.OnLink1Pressed()));
            }

            if (linksRow.ShowProspectus)
            {
                _view_prospectus_button.Text = linksRow.Link2;
                _view_prospectus_button.SetOnClickListener(new ViewClickListener(() => linksRow.OnLink2Pressed()));
            }

            _view_fact_sheet_button.Visibility = linksRow.ShowFactSheet
                ? ViewStates.Visible
                : ViewStates.Gone;

            _view_prospectus_button.Visibility = linksRow.ShowProspectus
                ? ViewStates.Visible
                : ViewStates.Gone;

            // For example, fact sheet shown and prospectus hidden gives Gone; only when both flags
            // are true is the separator Visible.
            _view_separator.Visibility = !linksRow.ShowFactSheet || !linksRow.ShowProspectus
                ? ViewStates.Gone
                : ViewStates.Visible;
        }
    }
}
