/*
 * Shows one asset row of the current-investments list. Inflate builds the row from its layout, and
 * the private constructor looks up the name, balance, chevron and shadow views once.
 * BindToItemData then fills those views from an Asset each time the adapter binds a position. Each
 * bind replaces the click listener on the whole row, so a reused holder calls the press handler of
 * the item it was last bound to.
 */
using Android.Views;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.Util.Extensions;
using static Android.Resource;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class AssetViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _name;
        private readonly AppCompatTextView _balance;
        private readonly AppCompatImageView _chevron;
        private readonly View _container;
        private readonly View _shadow;

        public static AssetViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.investments_asset_list_item, parent, false);
            return new AssetViewHolder(view);
        }

        private AssetViewHolder(View itemView) : base(itemView)
        {
            _container = itemView;
            _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.assetName);
            _balance = itemView.FindViewById<AppCompatTextView>(Resource.Id.balance);
            _shadow = itemView.FindViewById<View>(Resource.Id.shadow);
            _chevron = itemView.FindViewById<AppCompatImageView>(Resource.Id.chevron);
        }
        
        /// <summary>
        /// Items that are not an Asset return early, so the row keeps whatever a previous bind
        /// showed. The adapter passes showShadow as true when this asset is followed by a top
        /// category.
        /// </summary>
        public void BindToItemData(IAssetListItem data, bool showShadow)
        {
            if (data is not Asset item)
            {
                return;
            }

            _name.Text = item.Name;
            _balance.Text = item.Balance;
            ItemView.ContentDescription = item.AccessibilityLabel;
            _shadow.Visibility = showShadow ? ViewStates.Visible : ViewStates.Gone;
            _container.SetOnClickListener(new ViewClickListener(item.OnItemPressed));
            // Invisible, unlike Gone, keeps the chevron's space in the layout whether or not it is
            // shown.
            _chevron.Visibility = item.ShowChevron ? ViewStates.Visible : ViewStates.Invisible;
        }
    }
}
