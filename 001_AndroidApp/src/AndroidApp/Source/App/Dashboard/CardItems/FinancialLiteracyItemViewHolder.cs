/*
 * Fills a reused item container with the financial literacy layout and copies four strings from
 * the view model's data into it whenever the view model publishes an update. A click anywhere on
 * the container goes to the view model's press handler. The subscription is added to the
 * container's CompositeDisposable, so disposing that ends the updates.
 */
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.Util.Extensions;
using static Shared.Source.Util.Extensions.ObservableExtensions;

namespace AndroidApp.Source.App.Dashboard.CardItems
{
    public class FinancialLiteracyItemViewHolder : BaseViewHolder
    {
        private readonly AppCompatTextView _cardTitle;
        private readonly AppCompatTextView _titleText;
        private readonly AppCompatTextView _copyText;
        private readonly AppCompatTextView _SeeMore;

        public static FinancialLiteracyItemViewHolder Create(ItemContainerViewHolder viewHolder, FinancialLiteracyItemViewModel itemViewModel)
        {
            return new FinancialLiteracyItemViewHolder(viewHolder, itemViewModel);
        }

        private FinancialLiteracyItemViewHolder(ItemContainerViewHolder viewHolder, FinancialLiteracyItemViewModel itemViewModel)
        {
            var root = viewHolder.ContainerView;
            // The container is reused for different cards, so its old children are removed first.
            root.RemoveAllViews();

            var content = Android.Views.LayoutInflater.From(root.Context).Inflate(Resource.Layout.listitem_financialliteracy, root, true);

            _cardTitle = content.FindViewById<AppCompatTextView>(Resource.Id.cardTitle);
            _titleText = content.FindViewById<AppCompatTextView>(Resource.Id.titleText);
            _copyText = content.FindViewById<AppCompatTextView>(Resource.Id.copyText);
            _SeeMore = content.FindViewById<AppCompatTextView>(Resource.Id.SeeMore);

            root.SetOnClickListener(new ViewClickListener(itemViewModel.HandlePressAction));

            // Updates are observed on the current thread so the views are written on the thread
            // that built them.
            itemViewModel.DataUpdated.ObserveOnCurrentThread().SafeSubscribe(BindToItemData).AddToCompositeDisposable(viewHolder.CompositeDisposable);
        }

        private void BindToItemData(IDashboardItemData dashboardItemData)
        {
            switch (dashboardItemData)
            {
                // Data of any other item type falls through and leaves the text unchanged.
                case FinancialLiteracyItemViewModel.DashboardItemData data:
                    // The names cross here: the cardTitle view shows data.Title and the titleText
                    // view shows data.CardTitle.
                    _cardTitle.Text = data.Title;
                    _titleText.Text = data.CardTitle;
                    _copyText.Text = data.Copy;
                    _SeeMore.Text = data.SeeMoreButtonTitle;
                    break;
            }
        }
    }
}
