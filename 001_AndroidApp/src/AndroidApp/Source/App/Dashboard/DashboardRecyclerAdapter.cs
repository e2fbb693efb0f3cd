/*
 * Backs the dashboard card list. Each item's Style is its RecyclerView view type, and that type
 * picks one of three background layouts. OnBindViewHolder tints prominent backgrounds with the
 * current brand color and then hands the holder to a card-specific view holder chosen by the
 * item's view model type. Recycling clears the holder's subscriptions and container so it can be
 * reused. SetItems and SetBranding both redraw every row.
 */
using System.Collections.Generic;
using AndroidApp.Source.App.Dashboard.CardItems;
using AndroidApp.Source.App.Dashboard.Cards;
using AndroidX.RecyclerView.Widget;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Java.Lang;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.App.Dashboard.Cards.ActivityHistory;

namespace AndroidApp.Source.App.Dashboard
{
    public class DashboardRecyclerAdapter : RecyclerView.Adapter
    {
        private List<IDashboardItemViewModel> _cardItems;
        /// <summary>
        /// The default tint until SetBranding supplies a brand color resource id, which is a
        /// resource id rather than a color value.
        /// </summary>
        private int _brandingColor = Resource.Color.brand_distribution;
        private ICardHighlighter _highlighter;

        public void SetItems(List<IDashboardItemViewModel> cardItems)
        {
            // The list reference is stored as given, and the full data-set notification rebinds
            // every visible row.
            _cardItems = cardItems;
            NotifyDataSetChanged();
        }

        public void SetHighlighter(ICardHighlighter highlighter)
        {
            _highlighter = highlighter;
        }

        public void SetBranding(int brandingColor)
        {
            _brandingColor = brandingColor;
            NotifyDataSetChanged();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            IDashboardItemViewModel viewModel = _cardItems[position];

            ItemContainerViewHolder viewHolder = holder as ItemContainerViewHolder;
            // Prominent backgrounds are tinted at creation and again here, so rows created before
            // a brand change pick up the new color when they rebind.
            if (viewModel.Style == DashboardItemBackgroundStyle.ProminentCard)
            {
                DrawableCompat.SetTint(viewHolder.ItemView.FindViewById<FrameLayout>(Resource.Id.dashboard_cell_background).Background,
                    ContextCompat.GetColor(viewHolder.ItemView.Context, _brandingColor));
            }
            CreateCardViewHolder(viewHolder, viewModel);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The view type is the int value of the item's Style, as produced by GetItemViewType,
            // so this cast recovers the style.
            switch ((DashboardItemBackgroundStyle) viewType)
            {
                case DashboardItemBackgroundStyle.ProminentCard:
                {
                    View view = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.cell_dashboard_payout_background, parent, false);

                    // Wrapping the drawable lets the tint apply to this cell's background.
                    Drawable background = ContextCompat.GetDrawable(parent.Context, Resource.Drawable.rounded_rectangle);
                    Drawable wrapped = DrawableCompat.Wrap(background);
                    DrawableCompat.SetTint(wrapped, ContextCompat.GetColor(parent.Context, _brandingColor));
                    view.FindViewById<FrameLayout>(Resource.Id.dashboard_cell_background).Background = wrapped;

                    return new ItemContainerViewHolder(view);
                }
                case DashboardItemBackgroundStyle.ClearBackground:
                {
                    View view = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.cell_dashboard_activity_history_background, parent, false);

                    return new ItemContainerViewHolder(view);
                }
                case DashboardItemBackgroundStyle.RegularCard:
                {
                    View view = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.cell_dashboard_background, parent, false);
                    return new ItemContainerViewHolder(view);
                }
                default:
                    // Any Style value outside the three handled ones fails here when the row is
                    // created.
                    throw new Exception("Recycler View Type not Recognized");
            }
        }

        /// <summary>
        /// With no items set yet the count is 0, so binding and view-type lookups never run against
        /// a null list.
        /// </summary>
        public override int ItemCount => _cardItems?.Count ?? 0;

        public override int GetItemViewType(int position)
        {
            IDashboardItemViewModel item = _cardItems[position];
            return (int) item.Style;
        }

        public override void OnViewRecycled(Object holder)
        {
            if (holder is ItemContainerViewHolder viewHolder)
            {
                // The holder's subscriptions are cleared and its container emptied, so a reused
                // holder starts with no live subscriptions or old card content before the next
                // bind.
                viewHolder.CompositeDisposable.Clear();
                viewHolder.ContainerView.RemoveAllViews();
            }

            base.OnViewRecycled(holder);
        }

        private void CreateCardViewHolder(ItemContainerViewHolder viewHolder, IDashboardItemViewModel viewModel)
        {
            // The view model's runtime type picks the card holder. Only the retirement outlook
            // card is given the highlighter, and an unmatched type leaves the container empty.
            switch (viewModel)
            {
                case SavingsRateItemViewModel savingsRateItemViewModel:
                    SavingsRateItemViewHolder.Create(viewHolder, savingsRateItemViewModel);
                    return;
                case RateOfReturnItemViewModel rateOfReturnItemViewModel:
                    RateOfReturnItemViewHolder.Create(viewHolder, rateOfReturnItemViewModel);
                    return;
                case DisclosuresItemViewModel disclosuresItemViewModel:
                    DashboardDisclosuresItemViewHolder.Create(viewHolder, disclosuresItemViewModel);
                    return;
                case FinancialLiteracyItemViewModel financialLiteracyItemViewModel:
                    FinancialLiteracyItemViewHolder.Create(viewHolder, financialLiteracyItemViewModel);
                    return;
                case ActivityHistoryItemBaseViewModel activityHistoryItemViewModel:
                    ActivityHistoryItemViewHolder.Create(viewHolder, activityHistoryItemViewModel);
                    return;
                case RetirementOutlookItemViewModel retirementOutlookItemViewModel:
                    RetirementOutlookItemViewHolder.Create(viewHolder, retirementOutlookItemViewModel, _highlighter);
                    return;
            }
        }
    }
}
