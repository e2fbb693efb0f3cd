/*
 * Inflates the row that holds the see-all-funds button; the button's title comes from the view
 * model type, and a tap calls the view model's HandleSeeAllFundsPressed.
 */
using Android.Views;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class SeeAllFundsViewHolder : RecyclerView.ViewHolder
    {
        public static SeeAllFundsViewHolder Inflate(ViewGroup parent, CurrentInvestmentsViewModel viewModel)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.asset_list_see_all_funds, parent, false);
            return new SeeAllFundsViewHolder(itemView, viewModel);
        }

        private SeeAllFundsViewHolder(View itemView,  CurrentInvestmentsViewModel viewModel) : base(itemView)
        {
            var button = itemView.FindViewById<AppCompatButton>(Resource.Id.see_all_button);
            // The listener is set once, at creation, because this holder has no bind step; the
            // same view model handles taps for the holder's whole life.
            button.SetOnClickListener(new ViewClickListener(viewModel.HandleSeeAllFundsPressed));

            button.Text = CurrentInvestmentsViewModel.SeeAllFundsButtonTitle;
        }
    }
}
