/*
 * Wraps the loading-indicator row, which is the only row in the Loading state. The holder keeps no
 * view references and is never bound.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class LoadingViewHolder : RecyclerView.ViewHolder
    {
        public static LoadingViewHolder Inflate(ViewGroup parent, CurrentInvestmentsViewModel viewModel)
        {
            var view = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.investments_loading_list_item, parent, false);
            return new LoadingViewHolder(view);
        }

        private LoadingViewHolder(View itemView) : base(itemView)
        {
        }
    }
}
