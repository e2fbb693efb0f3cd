/*
 * RecyclerView adapter that shows plan cards from a list data source. The item count and each item
 * are read from the source when asked, so the activity's redraw call picks up new data. Every card
 * view is inflated from one layout. Binding fills in the name, plan number, balance and brand
 * image, shows or hides the chevron, unavailable message and balance, and sets a click handler
 * that calls the card's own selection action.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using static AndroidApp.Source.Util.BrandingHelper;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.PlanPicker;
using Shared.Source.Util;
using static Shared.Source.App.PlanPicker.PlanPickerViewModel;

namespace AndroidApp.Source.App.PlanPicker
{
    public class PlanPickerRecyclerAdapter : RecyclerView.Adapter
    {
        private readonly IListDataSource<PlanPickerCardViewModel> _listDataSource;

        /// <summary>
        /// Read from the data source on each call rather than cached, so it follows changes after
        /// NotifyDataSetChanged.
        /// </summary>
        public override int ItemCount => _listDataSource.ItemCount();

        public PlanPickerRecyclerAdapter(IListDataSource<PlanPickerCardViewModel> listDataSource)
        {
            _listDataSource = listDataSource;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = _listDataSource.ItemAtIndex(position);
            // OnCreateViewHolder only creates this holder type, so the check always matches here.
            if (holder is PlanPickerItemViewHolder viewHolder)
            {
                viewHolder.BindToItemData(item);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return PlanPickerItemViewHolder.Inflate(parent);
        }

        public class PlanPickerItemViewHolder : RecyclerView.ViewHolder
        {
            private readonly AppCompatTextView _planName;
            private readonly AppCompatTextView _planNumber;
            private readonly AppCompatTextView _planBalance;
            private readonly AppCompatImageView _planBrandImage;
            private readonly AppCompatImageView _chevron;
            private readonly CardView _card;
            private readonly AppCompatTextView _unavailableMessage;


            public static PlanPickerItemViewHolder Inflate(ViewGroup parent)
            {
                var view = LayoutInflater
                    .From(parent.Context)
                    .Inflate(Resource.Layout.plan_picker_card, parent, false);

                return new PlanPickerItemViewHolder(view);
            }

            private PlanPickerItemViewHolder(View itemView) : base(itemView)
            {
                _planName = itemView.FindViewById<AppCompatTextView>(Resource.Id.planPickerCardPlanName);
                _planNumber = itemView.FindViewById<AppCompatTextView>(Resource.Id.planPickerCardAccountNum);
                _planBalance = itemView.FindViewById<AppCompatTextView>(Resource.Id.planPickerCardPlanBalance);
                _planBrandImage = itemView.FindViewById<AppCompatImageView>(Resource.Id.planPickerCardBrandImage);
                _chevron = itemView.FindViewById<AppCompatImageView>(Resource.Id.planPickerChevron);
                _card = itemView.FindViewById<CardView>(Resource.Id.planPickerCard);
                _unavailableMessage = itemView.FindViewById<AppCompatTextView>(Resource.Id.planPickerCardUnavailable);
            }

            public void BindToItemData(PlanPickerCardViewModel planItem)
            {
                _planName.Text = planItem?.Name;
                _planBalance.Text = planItem?.Balance;
                _planNumber.Text = planItem?.PlanNumber;
                // ?? binds tighter than ?:, so a null item counts as ShowChevron true and shows
                // the chevron.
                _chevron.Visibility = planItem?.ShowChevron ?? true ? ViewStates.Visible : ViewStates.Invisible;
                _planBrandImage.SetBackgroundResource((planItem.Brand as Brand).ImageResource);
                // A new listener on each bind replaces the one left by the previous item in this
                // recycled view, so a click goes to the item shown now.
                _card.SetOnClickListener(new ViewClickListener(planItem.HandleCardSelected));
                _unavailableMessage.Text = PlanPickerViewModel.UnavailableMessage;
                // Gone takes the message out of the layout, while the hidden balance and chevron
                // use Invisible and keep their space.
                _unavailableMessage.Visibility = planItem.ShowUnavailableMessage ? ViewStates.Visible : ViewStates.Gone;
                _planBalance.Visibility = planItem.ShowBalance ? ViewStates.Visible : ViewStates.Invisible;
            }
        }
    }
}
