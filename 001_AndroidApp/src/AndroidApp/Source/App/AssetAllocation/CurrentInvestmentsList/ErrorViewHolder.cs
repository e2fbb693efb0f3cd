/*
 * Builds the single row shown in the list's error state. It reuses the zero-state layout and fills
 * the title and description with the view model's error texts once, at construction.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation;
using Shared.Source.Util.Extensions;
using static Android.Resource;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class ErrorViewHolder : RecyclerView.ViewHolder
    {
        public static ErrorViewHolder Inflate(ViewGroup parent, CurrentInvestmentsViewModel viewModel)
        {
            var view = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.investments_zero_state_list_item, parent, false);
            return new ErrorViewHolder(view, viewModel);
        }

        private ErrorViewHolder(View itemView, CurrentInvestmentsViewModel viewModel) : base(itemView)
        {
            var title = itemView.FindViewById<AppCompatTextView>(Resource.Id.title);
            var description = itemView.FindViewById<AppCompatTextView>(Resource.Id.description);
            var shadow = itemView.FindViewById<View>(Resource.Id.shadow);
            
            // Unlike EmptyViewHolder, no height is forced on this row, and the title is filled
            // rather than hidden.
            shadow.Let(it => it.Visibility = ViewStates.Gone);
            title.Let(it => it.Text = CurrentInvestmentsViewModel.ErrorTitle);
            description.Let(it => it.Text = CurrentInvestmentsViewModel.ErrorCopy);
        }
    }
}
