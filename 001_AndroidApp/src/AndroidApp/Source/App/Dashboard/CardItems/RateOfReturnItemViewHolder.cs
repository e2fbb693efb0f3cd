/*
 * Builds the rate-of-return card on the dashboard, replacing whatever the container held, and
 * redraws it on each data update from the item view model. Every update fills the title, rate and
 * description, falling back to view-model defaults or a placeholder rate when values are null. It
 * then shows or hides the loading indicator and content group according to the card state. Taps on
 * the container go to the view model's press action.
 */
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.Util.Extensions;
using static Shared.Resources.Localization.LocalizedStrings;
using static AndroidApp.Source.Util.Extensions;
using AndroidApp.Source.Util.Listeners;

namespace AndroidApp.Source.App.Dashboard.CardItems
{
    public class RateOfReturnItemViewHolder : BaseViewHolder
    {
        private readonly TextView _rateOfReturnTextView;
        private readonly TextView _rateOfReturnInfoTextView;
        private readonly TextView _titleTextView;
        private readonly TextView _descriptionTextView;
        private readonly Group _contentGroup;
        private readonly ImageView _loadingIndicator;

        public static RateOfReturnItemViewHolder Create(ItemContainerViewHolder viewHolder, RateOfReturnItemViewModel itemViewModel)
        {
            return new RateOfReturnItemViewHolder(viewHolder, itemViewModel);
        }

        private RateOfReturnItemViewHolder(ItemContainerViewHolder viewHolder, RateOfReturnItemViewModel itemViewModel)
        {
            var container = viewHolder.ContainerView;
            // Clearing first stops a reused container from stacking this card on top of an earlier
            // one.
            container.RemoveAllViews();

            var inflater = Android.Views.LayoutInflater.From(container.Context);    
            var itemView = inflater.Inflate(Resource.Layout.GridItem_RateOfReturn, container, true);

            _rateOfReturnTextView = itemView.FindViewById<TextView>(Resource.Id.rate_of_return_text);
            _rateOfReturnInfoTextView = itemView.FindViewById<TextView>(Resource.Id.rate_of_return_info_text);
            _titleTextView = itemView.FindViewById<TextView>(Resource.Id.rate_of_return_card_title_textView);
            _descriptionTextView = itemView.FindViewById<TextView>(Resource.Id.explanation_text);
            _rateOfReturnInfoTextView = itemView.FindViewById<TextView>(Resource.Id.rate_of_return_info_text);
            _loadingIndicator = itemView.FindViewById<ImageView>(Resource.Id.loading_gradient);
            _contentGroup = itemView.FindViewById<Group>(Resource.Id.content_group);
            
            // The listener is set on the container, which is also what Inflate returned because
            // attachToRoot is true.
            container.SetOnClickListener(new ViewClickListener(itemViewModel.HandlePressAction));

            // The subscription joins the container holder's composite, so it ends when that
            // composite is disposed or cleared.
            itemViewModel.DataUpdated.ObserveOnCurrentThread().SafeSubscribe(BindToItemData).AddToCompositeDisposable(viewHolder.CompositeDisposable);
        }

        private void BindToItemData(IDashboardItemData dashboardItemData)
        {
            if (!(dashboardItemData is RateOfReturnItemViewModel.RateOfReturnItemData data)) { return; }

            // Null fields fall back to defaults: a missing rate shows the placeholder text, and
            // the title and description use the view model's static defaults.
            _titleTextView.Text = data.Title ?? RateOfReturnItemViewModel.Title;
            _rateOfReturnTextView.Text = data.RateOfReturn ?? "-.--%";
            _descriptionTextView.Text = data.Description ?? RateOfReturnItemViewModel.DefaultCardDescription;
            // The info text is always the fixed localized question, whatever the data holds.
            _rateOfReturnInfoTextView.Text = What_Is_Rate_Of_Return;

            switch (dashboardItemData.State)
            {
                case DashboardItemState.Loading:
                    _loadingIndicator.Visibility = Android.Views.ViewStates.Visible;
                    // Invisible keeps the content group's layout space while the loading indicator
                    // covers it.
                    _contentGroup.Visibility = Android.Views.ViewStates.Invisible;
                    _rateOfReturnInfoTextView.Visibility = Android.Views.ViewStates.Invisible;
                    break;
                case DashboardItemState.Error:
                    // On error the info text is removed from the layout, while the content group
                    // shows whatever texts were set above.
                    _rateOfReturnInfoTextView.Visibility = Android.Views.ViewStates.Gone;
                    _loadingIndicator.FadeViewOut(200);
                    _contentGroup.Visibility = Android.Views.ViewStates.Visible;
                    break;
                case DashboardItemState.Ready:
                    _loadingIndicator.FadeViewOut(200);
                    _contentGroup.Visibility = Android.Views.ViewStates.Visible;
                    _rateOfReturnInfoTextView.Visibility = Android.Views.ViewStates.Visible;
                    break;
                // Empty and Hidden change no visibility, though the texts above are still updated
                // for them; any other state value throws.
                case DashboardItemState.Empty:
                case DashboardItemState.Hidden:
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }

}
