/*
 * Adapter for the investments list with a single row type. Each row shows a fund name and balance
 * taken from the data source by position, and a tap on the row's card runs that item's
 * OnItemPressed action.
 */
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.VestedBalance;
using Shared.Source.Util;

namespace AndroidApp.Source.App.Investments
{
    public class InvestmentsListRecyclerAdapter : RecyclerView.Adapter
    {
        private readonly IListDataSource<InvestmentsListItemViewData> _listDataSource;

        /// <summary>
        /// Read live from the data source, so the owner must notify the adapter when the source
        /// changes.
        /// </summary>
        public override int ItemCount => _listDataSource.ItemCount();
        public InvestmentsListRecyclerAdapter(IListDataSource<InvestmentsListItemViewData> listDataSource)
        {
            _listDataSource = listDataSource;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewData = _listDataSource.ItemAtIndex(position);
            if (holder is InvestmentsListItemViewHolder itemViewHolder)
            {
                itemViewHolder?.BindToItemData(viewData);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // viewType is ignored because every row uses the same holder.
            return InvestmentsListItemViewHolder.Inflate(parent);
        }

        public class InvestmentsListItemViewHolder : RecyclerView.ViewHolder
        {
            private readonly TextView _fundName;
            private readonly TextView _fundBalance;
            private readonly View _card;
            
            public static InvestmentsListItemViewHolder Inflate(ViewGroup parent)
            {
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.investments_list_row, parent, false);
                return new InvestmentsListItemViewHolder(view);
            }

            private InvestmentsListItemViewHolder(View itemView) : base(itemView)
            {
                _fundName = itemView.FindViewById<TextView>(Resource.Id.investments_fund_list_name);
                _fundBalance = itemView.FindViewById<TextView>(Resource.Id.investments_fund_list_balance);
                // Looked up as a CardView but kept as a plain View, since only its click listener
                // is used.
                _card = itemView.FindViewById<CardView>(Resource.Id.investments_vested_list_card);
            }

            public void BindToItemData(InvestmentsListItemViewData fundItem)
            {
                _fundName.Text = fundItem.FundName;
                _fundBalance.Text = fundItem.FundBalance;

                // Each bind replaces the card's listener, so a recycled row invokes the current
                // item's action.
                _card.SetOnClickListener(new ViewClickListener(fundItem.OnItemPressed));
            }
        }
    }
}
