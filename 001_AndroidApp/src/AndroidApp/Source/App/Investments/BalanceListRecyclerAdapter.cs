/*
 * Shows balance rows in a RecyclerView. The adapter asks a shared list data source for the row
 * count and for each row's data on demand, so it holds no copy of the list. Every holder inflates
 * the same row layout. On bind, a holder copies two amounts, two subtitles and two accessibility
 * strings into its four text views, then picks the text appearance and colours from the item's
 * style.
 */
using Android.Runtime;
using Android.Views;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using Shared.Source.App.VestedBalance;
using Shared.Source.Util;

namespace AndroidApp.Source.App.Investments
{
    public class BalanceListRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The adapter queries this source on every count and every bind and never caches items, so
        /// a change in the source shows only after the RecyclerView is notified of it.
        /// </summary>
        private readonly global::Shared.Source.Util.IListDataSource<BalanceListItemViewData> _listDataSource;

        public override int ItemCount => _listDataSource.ItemCount();

        public BalanceListRecyclerAdapter(global::Shared.Source.Util.IListDataSource<BalanceListItemViewData> listDataSource)
        {
            _listDataSource = listDataSource;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // A holder of any other type is skipped without error, and its views keep whatever
            // they showed before.
            var item = _listDataSource.ItemAtIndex(position);

            (holder as BalanceListItemViewHolder)?.BindToItemData(item);
        }

        /// <summary>
        /// viewType is ignored, because every row uses the same holder and the same layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
            BalanceListItemViewHolder.Inflate(parent);

        public class BalanceListItemViewHolder : RecyclerView.ViewHolder
        {
            private readonly AppCompatTextView _totalBalance;
            private readonly AppCompatTextView _vestedBalance;
            private readonly AppCompatTextView _transactionType;
            private readonly AppCompatTextView _vestedPercentage;

            public static BalanceListItemViewHolder Inflate(ViewGroup parent)
            {
                // attachToRoot is false because the RecyclerView adds the row view itself. The
                // parent is still passed so the layout params from the XML are kept.
                var itemView = LayoutInflater
                    .From(parent.Context)
                    .Inflate(Resource.Layout.balance_list_item, parent, false);

                return new BalanceListItemViewHolder(itemView);
            }

            /// <summary>
            /// The views are looked up once here and kept, so binding a recycled holder needs no
            /// further FindViewById calls.
            /// </summary>
            private BalanceListItemViewHolder(View itemView) : base(itemView)
            {
                _totalBalance = itemView.FindViewById<AppCompatTextView>(Resource.Id.left_amount);
                _vestedBalance = itemView.FindViewById<AppCompatTextView>(Resource.Id.right_amount);
                _transactionType = itemView.FindViewById<AppCompatTextView>(Resource.Id.left_amount_subtitle);
                _vestedPercentage = itemView.FindViewById<AppCompatTextView>(Resource.Id.right_amount_subtitle);
            }

            public void BindToItemData(BalanceListItemViewData balanceItem)
            {
                _totalBalance.Text = balanceItem.LeftAmount;
                _vestedBalance.Text = balanceItem.RightAmount;
                _transactionType.Text = balanceItem.LeftAmountSubtitle;
                _vestedPercentage.Text = balanceItem.RightAmountSubtitle;

                // Holders are reused, so every field is set again on each bind. The amounts get an
                // empty description, and the subtitles carry the item's accessibility strings.
                _totalBalance.ContentDescription = string.Empty;
                _vestedBalance.ContentDescription = string.Empty;
                _transactionType.ContentDescription = balanceItem.LeftAccessibilityString;
                _vestedPercentage.ContentDescription = balanceItem.RightAccessibilityString;

                // The two checks run one after the other. A Red item gets the caption appearance,
                // a gray_500 percentage and a gray_500 vested amount. A Bold item gets the medium
                // appearance, a green_700 percentage and a green vested amount. Any other style
                // gets medium, green_700 and gray_500.
                if (balanceItem.Style == global::Shared.Source.App.VestedBalance.BalanceListItemViewData.ItemStyle.Red)
                {
                    TextViewCompat.SetTextAppearance(_vestedBalance,
                        Resource.Style.TextAppearance_AppCompat_Caption);
                    Extensions.SetTextColor(_vestedPercentage, Resource.Color.gray_500);
                }
                else
                {
                    TextViewCompat.SetTextAppearance(_vestedBalance,
                        Resource.Style.TextAppearance_AppCompat_Medium);
                    Extensions.SetTextColor(_vestedPercentage, Resource.Color.green_700);
                }

                // The vested amount's colour is set after its text appearance, because applying an
                // appearance can replace the text colour.
                if (balanceItem.Style == global::Shared.Source.App.VestedBalance.BalanceListItemViewData.ItemStyle.Bold)
                {
                    Extensions.SetTextColor(_vestedBalance, Resource.Color.green);
                }
                else
                {
                    Extensions.SetTextColor(_vestedBalance, Resource.Color.gray_500);
                }
            }
        }
    }
}
