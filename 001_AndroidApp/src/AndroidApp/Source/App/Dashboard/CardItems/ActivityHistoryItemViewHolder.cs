/*
 * Builds the activity history card on the dashboard inside a container view holder, and redraws it
 * whenever the item view model publishes new data. Taps on the card and touches on its inner entry
 * list both go to the view model's press action. The data subscription is added to the container
 * holder's composite disposable, so its lifetime follows that composite. Rendering is a switch on
 * the card state that shows or hides the loading gradient, title, entry list, error text, empty
 * text and interactivity hints.
 */
using System;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidApp.Source.App.ActivityHistory;
using AndroidApp.Source.Util;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.App.Dashboard.Cards.ActivityHistory;
using Shared.Source.Util.Extensions;
using static AndroidApp.Source.Util.Extensions;
using AndroidApp.Source.Util.Listeners;

namespace AndroidApp.Source.App.Dashboard.CardItems
{
    public class ActivityHistoryItemViewHolder
    {
        private TextView _title;
        private RecyclerView _recyclerView;
        private ActivityHistoryEntryRecyclerAdapter _recyclerAdapter;
        private ImageView _loadingGradient;
        private TextView _errorText;
        private TextView _noActivityText;
        private ImageView _chevron;
        private TextView _seeActivityLink;

        /// <summary>
        /// Factory that forwards both arguments to the public constructor.
        /// </summary>
        public static ActivityHistoryItemViewHolder Create(ItemContainerViewHolder viewHolder, ActivityHistoryItemBaseViewModel itemViewModel)
        {
            return new ActivityHistoryItemViewHolder(viewHolder, itemViewModel);
        }

        public ActivityHistoryItemViewHolder(ItemContainerViewHolder viewHolder, ActivityHistoryItemBaseViewModel itemViewModel)
        {
            var container = viewHolder.ContainerView;
            var inflater = Android.Views.LayoutInflater.From(container.Context);    
            // With attachToRoot set to true, the layout is added to the container and Inflate
            // returns the container itself, so the lookups below search the whole container.
            var itemView = inflater.Inflate(Resource.Layout.GridItem_ActivityHistory, container, true);

            _title = itemView.FindViewById<TextView>(Resource.Id.title_text);
            _loadingGradient = itemView.FindViewById<ImageView>(Resource.Id.loading_gradient);
            _errorText = itemView.FindViewById<TextView>(Resource.Id.error_text);
            _noActivityText = itemView.FindViewById<TextView>(Resource.Id.no_activity_text);
            _chevron = itemView.FindViewById<ImageView>(Resource.Id.chevron);
            _seeActivityLink = itemView.FindViewById<TextView>(Resource.Id.see_activity_link);

            _recyclerView = itemView.FindViewById<RecyclerView>(Resource.Id.recycler_view);
            _recyclerAdapter = new ActivityHistoryEntryRecyclerAdapter();

            // The divider drawable is taken from the application context, not from the container's
            // context.
            var divider = Android.App.Application.Context.GetDrawable(Resource.Drawable.light_card_divider);
            var dividerItemDecoration = new DividerItemDecorator(divider);
            _recyclerView.AddItemDecoration(dividerItemDecoration);
            _recyclerView.SetAdapter(_recyclerAdapter);
            // Item touches on the inner list are also routed to the press action.
            _recyclerView.AddOnItemTouchListener(new TransparentItemTouchListener(itemViewModel.HandlePressAction));


            // The card's accessibility label is always the static see-more string, whatever the
            // bound data says.
            itemView.ContentDescription = ActivityHistoryItemBaseViewModel.SeeMoreButtonAccessibilityString;
            itemView.SetOnClickListener(new ViewClickListener(itemViewModel.HandlePressAction));
            itemViewModel.DataUpdated.ObserveOnCurrentThread().SafeSubscribe(BindToItemData).AddToCompositeDisposable(viewHolder.CompositeDisposable);
        }

        private void BindToItemData(IDashboardItemData dashboardItemData)
        {
            // Data of any other type is ignored and the views are left unchanged.
            if (!(dashboardItemData is ActivityHistoryItemBaseViewModel.ActivityHistoryItemData data)) { return; }

            // Title and link text are set before the switch, so they update in every state, Hidden
            // included.
            _title.Text = data.Title;
            _seeActivityLink.Text = data.SeeMoreButtonTitle;
                    
            // Each case sets only the views it names; any view not mentioned keeps whatever
            // visibility an earlier state gave it.
            switch (dashboardItemData.State)
            {
                case DashboardItemState.Loading:
                    _loadingGradient.Visibility = Android.Views.ViewStates.Visible;
                    // Invisible rather than Gone keeps the list and title occupying their space
                    // under the gradient.
                    _recyclerView.Visibility = Android.Views.ViewStates.Invisible;
                    _title.Visibility = Android.Views.ViewStates.Invisible;
                    break;
                case DashboardItemState.Error:
                    _loadingGradient.FadeViewOut(200);
                    _loadingGradient.Visibility = Android.Views.ViewStates.Gone;
                    _errorText.Text = data.Copy;
                    _errorText.Visibility = Android.Views.ViewStates.Visible;
                    _title.Visibility = Android.Views.ViewStates.Visible;
                    break;
                case DashboardItemState.Ready:
                    // A null entry list leaves the adapter showing the entries from the previous
                    // Ready update.
                    if (data.FormattedActivityEntries != null)
                    {
                        _recyclerAdapter.SetItems(data.FormattedActivityEntries);
                    }
                    _chevron.Visibility = data.ShouldIndicateInteractivity ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                    _seeActivityLink.Visibility = data.ShouldIndicateInteractivity ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                    
                    _loadingGradient.FadeViewOut(200);
                    _loadingGradient.Visibility = Android.Views.ViewStates.Gone;
                    _errorText.Visibility = Android.Views.ViewStates.Gone;
                    _noActivityText.Visibility = Android.Views.ViewStates.Gone;
                    _title.Visibility = Android.Views.ViewStates.Visible;
                    _recyclerView.Visibility = Android.Views.ViewStates.Visible;
                    break;
                case DashboardItemState.Empty:
                    _chevron.Visibility = data.ShouldIndicateInteractivity ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                    _seeActivityLink.Visibility = data.ShouldIndicateInteractivity ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                    _loadingGradient.Visibility = Android.Views.ViewStates.Gone;
                    
                    _noActivityText.Text = data.Copy;
                    _noActivityText.Visibility = Android.Views.ViewStates.Visible;
                    _title.Visibility = Android.Views.ViewStates.Visible;
                    break;
                // Hidden changes no visibility; any other state value throws.
                case DashboardItemState.Hidden:
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }

}
