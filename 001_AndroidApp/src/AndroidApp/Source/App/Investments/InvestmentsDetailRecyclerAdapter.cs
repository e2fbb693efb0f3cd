/*
 * Adapter for the investment detail list, reading item view models by position from an
 * IListDataSource. GetItemViewType maps each item's concrete view model type to a private
 * ViewType. OnCreateViewHolder inflates the holder for that type, and OnBindViewHolder passes the
 * item to the holder through a shared bind interface. Each holder checks the item type again and
 * returns without changes when the item is of another type. The links row shows or hides its two
 * links and their separator depending on which titles are present.
 */
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using static AndroidApp.Source.CustomViews.RingChart;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.App.Investments.Old;
using Shared.Source.App.VestedBalance;
using Shared.Source.Util;

namespace AndroidApp.Source.App.Investments
{
    public class InvestmentsDetailRecyclerAdapter : RecyclerView.Adapter
    {
        private readonly IListDataSource<IInvestmentsDetailItemViewModel> _listDataSource;

        public InvestmentsDetailRecyclerAdapter(IListDataSource<IInvestmentsDetailItemViewModel> listDataSource)
        {
            _listDataSource = listDataSource;
        }

        /// <summary>
        /// Read live from the data source, so after the source changes the owner must call
        /// NotifyDataSetChanged for the count and rows to refresh.
        /// </summary>
        public override int ItemCount => _listDataSource.ItemCount();

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var data = _listDataSource.ItemAtIndex(position);

            // Holders that do not implement the bind interface are left unbound.
            if (holder is IInvestmentDetailItemViewHolder viewHolder)
            {
                viewHolder.BindToItemData(data);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The int produced by GetItemViewType is cast back here. Unknown, or any other value,
            // falls to the default arm, which returns null.
            return (ViewType) viewType switch
            {
                ViewType.NameAndDescription => InvestmentsDetailNameAndDescriptionViewHolder.Inflate(parent),
                ViewType.SubFund => InvestmentsDetailSubFundItemViewHolder.Inflate(parent),
                ViewType.Links => InvestmentsDetailLinksViewHolder.Inflate(parent),
                _ => null
            };
        }

        public override int GetItemViewType(int position)
        {
            var data = _listDataSource.ItemAtIndex(position);

            // Each `{ }` pattern matches only a non-null instance of that type, so a null item
            // maps to Unknown. For example, an InvestmentsDetailLinksViewModel maps to Links,
            // which is 2 as an int.
            return (int) (data switch
            {
                InvestmentsDetailDescriptionViewModel { } => ViewType.NameAndDescription,
                InvestmentsDetailLinksViewModel { } => ViewType.Links,
                InvestmentsDetailSubFundViewModel { } => ViewType.SubFund,
                _ => ViewType.Unknown
            });
        }

        /// <summary>
        /// The implicit values 0 to 3 pass as ints only between GetItemViewType and
        /// OnCreateViewHolder.
        /// </summary>
        private enum ViewType
        {
            NameAndDescription,
            SubFund,
            Links,
            Unknown
        }

        /// <summary>
        /// Common bind entry point that lets OnBindViewHolder work with every row type without
        /// knowing which one it has.
        /// </summary>
        private interface IInvestmentDetailItemViewHolder
        {
            void BindToItemData(IInvestmentsDetailItemViewModel fundItem);
        }

        public class InvestmentsDetailSubFundItemViewHolder : RecyclerView.ViewHolder,
            IInvestmentDetailItemViewHolder
        {
            private readonly TextView _fundName;
            private readonly TextView _fundPercent;

            public static InvestmentsDetailSubFundItemViewHolder Inflate(ViewGroup parent)
            {
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.investments_subfund_list_row,
                    parent, false);
                return new InvestmentsDetailSubFundItemViewHolder(view);
            }

            private InvestmentsDetailSubFundItemViewHolder(View itemView) : base(itemView)
            {
                _fundName = itemView.FindViewById<TextView>(Resource.Id.investments_fund_list_name);
                _fundPercent = itemView.FindViewById<TextView>(Resource.Id.investments_fund_list_percent);
            }

            public void BindToItemData(IInvestmentsDetailItemViewModel fundItem)
            {
                // On a type mismatch the holder returns early, so a recycled row keeps the texts
                // from its previous item.
                if (fundItem is not InvestmentsDetailSubFundViewModel data)
                {
                    return;
                }

                _fundName.Text = data.ItemData.Name;
                // Percent is already a string and is shown exactly as given.
                _fundPercent.Text = data.ItemData.Percent;
            }
        }

        public class InvestmentsDetailNameAndDescriptionViewHolder : RecyclerView.ViewHolder,
            IInvestmentDetailItemViewHolder
        {
            private readonly TextView _fundName;
            private readonly TextView _fundDescription;

            public static InvestmentsDetailNameAndDescriptionViewHolder Inflate(ViewGroup parent)
            {
                var view = LayoutInflater.From(parent.Context)
                    .Inflate(Resource.Layout.investments_name_description_list_row, parent, false);
                return new InvestmentsDetailNameAndDescriptionViewHolder(view);
            }

            private InvestmentsDetailNameAndDescriptionViewHolder(View itemView) : base(itemView)
            {
                _fundName = itemView.FindViewById<TextView>(Resource.Id.investments_fund_list_name);
                _fundDescription = itemView.FindViewById<TextView>(Resource.Id.investments_fund_list_description);
            }

            public void BindToItemData(IInvestmentsDetailItemViewModel fundItem)
            {
                // Same early return as the sub-fund holder: an item of another type leaves the row
                // unchanged.
                if (fundItem is not InvestmentsDetailDescriptionViewModel data)
                {
                    return;
                }

                _fundName.Text = data.ItemData.InvestmentName;
                _fundDescription.Text = data.ItemData.InvestmentDescription;
            }
        }

        public class InvestmentsDetailLinksViewHolder : RecyclerView.ViewHolder,
            IInvestmentDetailItemViewHolder
        {
            private readonly TextView _factSheet;
            private readonly TextView _prospectus;
            private readonly View _separator;

            public static InvestmentsDetailLinksViewHolder Inflate(ViewGroup parent)
            {
                var view = LayoutInflater.From(parent.Context)
                    .Inflate(Resource.Layout.investments_links_list_row, parent, false);
                return new InvestmentsDetailLinksViewHolder(view);
            }

            private InvestmentsDetailLinksViewHolder(View itemView) : base(itemView)
            {
                _factSheet = itemView.FindViewById<TextView>(Resource.Id.investments_fact_sheet);
                _prospectus = itemView.FindViewById<TextView>(Resource.Id.investments_prospectus);
                _separator = itemView.FindViewById(Resource.Id.investments_separator);
            }

            /// <summary>
            /// Because holders are recycled, visibility is set explicitly on every path. For
            /// example, an empty prospectus title with a non-empty fact sheet title hides the
            /// prospectus and the separator and shows the fact sheet. The final check then fails,
            /// so the separator stays hidden.
            /// </summary>
            public void BindToItemData(IInvestmentsDetailItemViewModel fundItem)
            {
                if (fundItem is not InvestmentsDetailLinksViewModel data)
                {
                    return;
                }

                // Null and empty titles are treated the same, and either one hides that link.
                var isProspectusTextEmpty = string.IsNullOrEmpty(data.ItemData.ProspectusButtonTitle);
                var isFactSheetTextEmpty = string.IsNullOrEmpty(data.ItemData.FactSheetButtonTitle);
                
                if (isProspectusTextEmpty)
                {   
                    _prospectus.Visibility = ViewStates.Gone;
                    _separator.Visibility = ViewStates.Gone;
                }
                else
                {
                    _prospectus.Visibility = ViewStates.Visible;
                    _prospectus.Text = data.ItemData.ProspectusButtonTitle;
                    // A new listener replaces the previous one on each bind, so a recycled row
                    // runs the current item's action.
                    _prospectus.SetOnClickListener(new ViewClickListener(data.ItemData.OnProspectusLinkPressed));
                }

                if (isFactSheetTextEmpty)
                {
                    _factSheet.Visibility = ViewStates.Gone;
                    _separator.Visibility = ViewStates.Gone;
                }
                else
                {
                    _factSheet.Visibility = ViewStates.Visible;
                    _factSheet.Text = data.ItemData.FactSheetButtonTitle;
                    _factSheet.SetOnClickListener(new ViewClickListener(data.ItemData.OnFactSheetLinkPressed));
                }
                
                // This is the only place the separator is made visible again, which is needed
                // after an earlier bind hid it.
                if (!isFactSheetTextEmpty && !isProspectusTextEmpty)
                {
                    _separator.Visibility = ViewStates.Visible;
                }
            }
        }
    }
}
