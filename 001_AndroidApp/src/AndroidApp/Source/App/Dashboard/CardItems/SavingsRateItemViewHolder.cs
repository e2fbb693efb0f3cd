/*
 * Shows a savings-rate card with up to three fixed rate rows, driven by data the view model
 * publishes. Each update sets the title and error text and switches visibility by state: loading
 * shows a gradient, error shows the message, and ready fills the rows. BindRateData fills rows in
 * entry order, hides unused rows and their dividers, and sets click listeners. Each listener
 * reports the tapped entry's DeferralTaxType to the view model's press handler. The subscription
 * is tied to the container's CompositeDisposable.
 */
using System;
using Shared.Resources.Localization;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using Shared.Source.Analytics;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util.Extensions;

using static AndroidApp.Source.Util.Extensions;
using DashboardItemState = Shared.Source.App.Dashboard.Cards.DashboardItemState;

namespace AndroidApp.Source.App.Dashboard.CardItems
{
    public class SavingsRateItemViewHolder : BaseViewHolder
    {
        private readonly AppCompatTextView _title;
        private readonly Android.Widget.ImageView _loadingGradient;
        private readonly AppCompatTextView _error;

        private readonly Android.Views.View _rates;

        private readonly Android.Views.View _rate1View;
        private readonly AppCompatTextView _rate1Value;
        private readonly AppCompatTextView _rate1Description;
        private readonly AppCompatImageView _rate1Chevron;
        private readonly Android.Views.View _divider1;

        private readonly Android.Views.View _rate2View;
        private readonly AppCompatTextView _rate2Value;
        private readonly AppCompatTextView _rate2Description;
        private readonly AppCompatImageView _rate2Chevron;
        private readonly Android.Views.View _divider2;

        private readonly Android.Views.View _rate3View;
        private readonly AppCompatTextView _rate3Value;
        private readonly AppCompatTextView _rate3Description;
        private readonly AppCompatImageView _rate3Chevron;

        /// <summary>
        /// Holds the view model's press handler; the row click listeners call it with the entry's
        /// DeferralTaxType.
        /// </summary>
        private readonly Action<SavingsRateModel.DeferralTaxType> _onClick;
        
        public static SavingsRateItemViewHolder Create(ItemContainerViewHolder viewHolder, SavingsRateItemViewModel itemViewModel)
        {
            return new SavingsRateItemViewHolder(viewHolder, itemViewModel);
        }
        
        private SavingsRateItemViewHolder(ItemContainerViewHolder viewHolder, SavingsRateItemViewModel itemViewModel)
        {
            var root = viewHolder.ContainerView;
            // The container is reused, so its previous card content is removed before inflating.
            root.RemoveAllViews();

            var content = Android.Views.LayoutInflater.From(root.Context).Inflate(Resource.Layout.listitem_savingsrate, root, true);

            _title = content.FindViewById<AppCompatTextView>(Resource.Id.title);
            _loadingGradient = content.FindViewById<Android.Widget.ImageView>(Resource.Id.loadingGradient);
            _error = content.FindViewById<AppCompatTextView>(Resource.Id.errorText);

            _rates = content.FindViewById<Android.Views.View>(Resource.Id.rates);

            _rate1View = content.FindViewById<Android.Views.View>(Resource.Id.rate1);
            _rate2View = content.FindViewById<Android.Views.View>(Resource.Id.rate2);
            _rate3View = content.FindViewById<Android.Views.View>(Resource.Id.rate3);

            // The three rows share the same child ids, so each child is looked up inside its own
            // row view rather than in the whole content.
            _rate1Value = _rate1View.FindViewById<AppCompatTextView>(Resource.Id.rate);
            _rate1Description = _rate1View.FindViewById<AppCompatTextView>(Resource.Id.description);
            _rate1Chevron = _rate1View.FindViewById<AppCompatImageView>(Resource.Id.chevron);

            _divider1 = content.FindViewById<Android.Views.View>(Resource.Id.divider1);

            _rate2Value = _rate2View.FindViewById<AppCompatTextView>(Resource.Id.rate);
            _rate2Description = _rate2View.FindViewById<AppCompatTextView>(Resource.Id.description);
            _rate2Chevron = _rate2View.FindViewById<AppCompatImageView>(Resource.Id.chevron);

            _divider2 = content.FindViewById<Android.Views.View>(Resource.Id.divider2);

            _rate3Value = _rate3View.FindViewById<AppCompatTextView>(Resource.Id.rate);
            _rate3Description = _rate3View.FindViewById<AppCompatTextView>(Resource.Id.description);
            _rate3Chevron = _rate3View.FindViewById<AppCompatImageView>(Resource.Id.chevron);
            
            // The rate values get fixed automation identifiers as content descriptions.
            _rate1Value.ContentDescription = AutomationIdentifiers.SavingsRateCard_PreTax_Value;
            _rate2Value.ContentDescription = AutomationIdentifiers.SavingsRateCard_Roth_Value;
            _rate3Value.ContentDescription = AutomationIdentifiers.SavingsRateCard_AfterTax_Value;

            // Initial chevron visibility follows whether the card handles presses; BindRateData
            // later overrides it from ShouldIndicateInteractivity.
            _rate1Chevron.Visibility = itemViewModel.CardShouldHandlePressEvents ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            _rate2Chevron.Visibility = itemViewModel.CardShouldHandlePressEvents ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            _rate3Chevron.Visibility = itemViewModel.CardShouldHandlePressEvents ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            // data (specifically the error text) can be set before view visibility, so make sure the data is loaded after adding these subviews

            viewHolder.CompositeDisposable.Add(itemViewModel.DataUpdated
                                                 .ObserveOnCurrentThread()
                                                 .SafeSubscribe(BindToItemData));

            // The row click lambdas read this field when tapped, not when created, so assigning it
            // after subscribing still reaches them.
            _onClick = itemViewModel.HandlePressAction;
        }

        /// <summary>
        /// Data of any other type is ignored.
        /// </summary>
        private void BindToItemData(IDashboardItemData dashboardItemData)
        {
            switch (dashboardItemData)
            {
                case SavingsRateItemViewModel.SavingsRateItemData data:
                    _title.Text = data.Title;
                    // Title and error text are set on every update, whatever the state, so the
                    // error copy is already in place when the Error state shows it.
                    _error.Text = data.ErrorCopy;

                    switch (data.State)
                    {
                        // Loading hides the content with Invisible, so the card keeps its height
                        // behind the gradient.
                        case DashboardItemState.Loading:
                        {
                            _loadingGradient.Visibility = Android.Views.ViewStates.Visible;
                            _rates.Visibility = Android.Views.ViewStates.Invisible;
                            _title.Visibility = Android.Views.ViewStates.Invisible;
                            _error.Visibility = Android.Views.ViewStates.Invisible;
                            break;
                        }
                        case DashboardItemState.Error:
                        {
                            _loadingGradient.Visibility = Android.Views.ViewStates.Invisible;
                            // In the Error state the rates are Gone, so they take no space and
                            // only the title and error show.
                            _rates.Visibility = Android.Views.ViewStates.Gone;
                            _title.Visibility = Android.Views.ViewStates.Visible;
                            _error.Visibility = Android.Views.ViewStates.Visible;
                            break;
                        }
                        case DashboardItemState.Ready:
                        {
                            _loadingGradient.Visibility = Android.Views.ViewStates.Invisible;
                            _title.Visibility = Android.Views.ViewStates.Visible;
                            _rates.Visibility = Android.Views.ViewStates.Visible;
                            
                            BindRateData(data);
                            break;
                        }
                        // Empty and Hidden leave every view as the previous update left it.
                        case DashboardItemState.Empty:
                        case DashboardItemState.Hidden:
                            break;
                        default:
                            // Any state value not listed above throws.
                            throw new ArgumentOutOfRangeException();
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Fills the rows from FormattedEntries in order and ignores entries past the third. For
        /// example, with 2 entries rows 1 and 2 and divider1 are shown, while row 3 and divider2
        /// are Gone. With 0 entries it returns at once and leaves the rows as they were.
        /// </summary>
        private void BindRateData(SavingsRateItemViewModel.SavingsRateItemData data)
        {
            var count = data.FormattedEntries.Count;
            if (count < 1)
            {
                return;
            }

            data.FormattedEntries[0].AmountHtml.ToSpanned().UpdateTextView(_rate1Value);
            data.FormattedEntries[0].CopyHtml.ToSpanned().UpdateTextView(_rate1Description);
            // Each bind replaces the row's listener; the lambda looks up the entry in the captured
            // data when tapped.
            _rate1View.SetOnClickListener(new ViewClickListener(() => _onClick(data.FormattedEntries[0].Type)));

            _rate1Chevron.Visibility = data.ShouldIndicateInteractivity ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            // With a single entry, the other two rows and both dividers are removed from the
            // layout.
            if (count < 2)
            {
                _rate2View.Visibility = Android.Views.ViewStates.Gone;
                _rate3View.Visibility = Android.Views.ViewStates.Gone;
                _divider1.Visibility = Android.Views.ViewStates.Gone;
                _divider2.Visibility = Android.Views.ViewStates.Gone;

                return;
            }

            // Row 2 and its divider are shown again explicitly, because an earlier bind with fewer
            // entries may have hidden them.
            _rate2View.Visibility = Android.Views.ViewStates.Visible;
            _divider1.Visibility = Android.Views.ViewStates.Visible;

            data.FormattedEntries[1].AmountHtml.ToSpanned().UpdateTextView(_rate2Value);
            data.FormattedEntries[1].CopyHtml.ToSpanned().UpdateTextView(_rate2Description);
            _rate2View.SetOnClickListener(new ViewClickListener(() => _onClick(data.FormattedEntries[1].Type)));

            _rate2Chevron.Visibility = data.ShouldIndicateInteractivity ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            // With exactly two entries, only the third row and the second divider are removed.
            if (count < 3)
            {
                _rate3View.Visibility = Android.Views.ViewStates.Gone;
                _divider2.Visibility = Android.Views.ViewStates.Gone;

                return;
            }

            // Row 3 and divider2 are made visible again, in case an earlier bind with fewer
            // entries hid them.
            _rate3View.Visibility = Android.Views.ViewStates.Visible;
            _divider2.Visibility = Android.Views.ViewStates.Visible;

            data.FormattedEntries[2].AmountHtml.ToSpanned().UpdateTextView(_rate3Value);
            data.FormattedEntries[2].CopyHtml.ToSpanned().UpdateTextView(_rate3Description);
            _rate3View.SetOnClickListener(new ViewClickListener(() => _onClick(data.FormattedEntries[2].Type)));

            _rate3Chevron.Visibility = data.ShouldIndicateInteractivity ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }
    }
}
