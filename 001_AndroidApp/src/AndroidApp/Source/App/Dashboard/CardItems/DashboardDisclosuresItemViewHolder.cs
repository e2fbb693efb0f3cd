/*
 * Fills a reused item container with the disclosures layout and shows the view model's button
 * title in its single text view. A click anywhere on the container goes to the view model's press
 * handler. The data subscription is added to the container's CompositeDisposable, so disposing
 * that ends updates to this holder.
 */
using AndroidApp.Source.Util.Listeners;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.Util.Extensions;
using static Shared.Source.Util.Extensions.ObservableExtensions;

namespace AndroidApp.Source.App.Dashboard.CardItems
{
    public class DashboardDisclosuresItemViewHolder : BaseViewHolder
    {
        private readonly Android.Widget.TextView _disclosuresTextView;

        public static DashboardDisclosuresItemViewHolder Create(ItemContainerViewHolder viewHolder, DisclosuresItemViewModel itemViewModel)
        {
            return new DashboardDisclosuresItemViewHolder(viewHolder, itemViewModel);
        }

        private DashboardDisclosuresItemViewHolder(ItemContainerViewHolder viewHolder, DisclosuresItemViewModel itemViewModel)
        {
            var root = viewHolder.ContainerView;
            // The container is reused, so earlier content is removed before the new layout is
            // inflated into it.
            root.RemoveAllViews();

            var content = Android.Views.LayoutInflater.From(root.Context).Inflate(Resource.Layout.listitem_disclosures, root, true);

            _disclosuresTextView = content.FindViewById<Android.Widget.TextView>(Resource.Id.disclosuresTextView);
            root.SetOnClickListener(new ViewClickListener(itemViewModel.HandlePressAction));
            
            itemViewModel.DataUpdated.ObserveOnCurrentThread().SafeSubscribe(BindToItemData).AddToCompositeDisposable(viewHolder.CompositeDisposable);
        }

        private void BindToItemData(IDashboardItemData dashboardItemData)
        {
            // Data of any other item type is ignored.
            switch (dashboardItemData)
            {
                case DisclosuresItemViewModel.DashboardItemData data:
                    _disclosuresTextView.Text = data.ButtonTitle;
                    break;
            }
        }
    }
}
