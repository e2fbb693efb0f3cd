/*
 * Holds one dashboard row: the frame that card content goes into and a CompositeDisposable for
 * that row's subscriptions, which the adapter clears when the row is recycled.
 */
using System.Reactive.Disposables;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;

namespace AndroidApp.Source.App.Dashboard
{
    public class ItemContainerViewHolder : RecyclerView.ViewHolder
    {
        public FrameLayout ContainerView { get; private set; }
        public CompositeDisposable CompositeDisposable  { get; private set; }

        public ItemContainerViewHolder(View itemView)
            : base(itemView)
        {
            ContainerView = itemView.FindViewById<FrameLayout>(Resource.Id.dashboard_cell_card_container);

            CompositeDisposable = new CompositeDisposable();
        }
    }
}
