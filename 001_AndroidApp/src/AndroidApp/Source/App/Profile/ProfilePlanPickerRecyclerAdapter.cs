/*
 * Lists plan cards in a RecyclerView, reading the count and the items from a shared data source on
 * demand. The public ItemClick callback is handed to each holder when the holder is created. When
 * a card is tapped, the holder reports the card's current adapter position to that callback.
 * Binding fills in the name, number and balance, shows or hides the chevron and the balance, and
 * sets the brand image.
 */
using System;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Shared.Source.App.PlanPicker;
using Shared.Source.Util;
using static AndroidApp.Source.Util.BrandingHelper;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace AndroidApp.Source.App.Profile
{
    public class ProfilePlanPickerRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Read only in OnCreateViewHolder, so it must be set before the list first creates
        /// holders. A later change reaches only holders created after it.
        /// </summary>
        public Action<int> ItemClick;

        private readonly IListDataSource<PlanPickerCardViewModel> _listDataSource;

        public override int ItemCount => _listDataSource.ItemCount();

        public ProfilePlanPickerRecyclerAdapter(IListDataSource<PlanPickerCardViewModel> listDataSource)
        {
            _listDataSource = listDataSource;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = _listDataSource.ItemAtIndex(position);

            (holder as ProfilePlanPickerItemViewHolder)?.BindToItemData(item);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
            ProfilePlanPickerItemViewHolder.Inflate(parent, ItemClick);

        public class ProfilePlanPickerItemViewHolder : RecyclerView.ViewHolder
        {
            private readonly AppCompatTextView _planName;
            private readonly AppCompatTextView _planNumber;
            private readonly AppCompatTextView _planBalance;
            private readonly AppCompatImageView _planBrandImage;
            private readonly AppCompatImageView _chevron;
            private readonly AppCompatTextView _unavailableMessage;
            private readonly CardView _card;

            private readonly Action<int> _onClick;

            public static ProfilePlanPickerItemViewHolder Inflate(ViewGroup parent, Action<int> listener)
            {
                var cardView = LayoutInflater.From(parent.Context)
                    .Inflate(Resource.Layout.profile_plan_picker_card_view, parent, false);
                return new ProfilePlanPickerItemViewHolder(cardView, listener);
            }

            private ProfilePlanPickerItemViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                _planName = itemView.FindViewById<AppCompatTextView>(Resource.Id.planName);
                _planNumber = itemView.FindViewById<AppCompatTextView>(Resource.Id.planNumber);
                _planBalance = itemView.FindViewById<AppCompatTextView>(Resource.Id.planBalance);
                _planBrandImage = itemView.FindViewById<AppCompatImageView>(Resource.Id.planBrandImage);
                _chevron = itemView.FindViewById<AppCompatImageView>(Resource.Id.chevron);
                _card = itemView.FindViewById<CardView>(Resource.Id.card);
                _onClick = listener;
            }

            public void BindToItemData(PlanPickerCardViewModel planItem)
            {
                _planName.Text = planItem?.Name;
                _planBalance.Text = planItem?.Balance;
                _planNumber.Text = planItem?.PlanNumber;
                // A false flag uses Invisible, not Gone, so the chevron or the balance keeps its
                // space in the layout.
                _chevron.Visibility = (planItem?.ShowChevron ?? true) ? ViewStates.Visible : ViewStates.Invisible;
                _planBalance.Visibility = (planItem?.ShowBalance ?? true) ? ViewStates.Visible : ViewStates.Invisible;
                // The item's Brand value is converted to Brand, whose ImageResource supplies the
                // drawable shown.
                _planBrandImage.SetImageResource(((Brand)planItem.Brand).ImageResource);
                // The listener is replaced on every bind and reads AdapterPosition when tapped,
                // not when bound, so a moved row reports its current index. The value can be
                // RecyclerView.NoPosition (-1) if the row was just removed.
                _card.SetOnClickListener(new ViewClickListener(() => { _onClick.Invoke(AdapterPosition); }));
            }
        }
    }
}
