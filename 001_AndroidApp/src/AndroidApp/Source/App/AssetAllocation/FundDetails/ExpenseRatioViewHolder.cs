/*
 * Shows the expense ratio row: a title, a formatted value and an info icon. The whole row can be
 * tapped to run the item's info action.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using Shared.Source.App.AssetAllocation.FundDetails;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails {
    public class ExpenseRatioViewHolder : RecyclerView.ViewHolder {
        private readonly AppCompatTextView _titleTextView;
        private readonly AppCompatTextView _valueTextView;
        private readonly AppCompatImageView _infoIcon;

        private readonly View _parentView;

        public static ExpenseRatioViewHolder Inflate(ViewGroup parent) {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.expense_ratio_list_item, parent, false);
            return new ExpenseRatioViewHolder(view);
        }

        /// <summary>
        /// The root view is kept so that the click listener and content description can be placed
        /// on the whole row.
        /// </summary>
        private ExpenseRatioViewHolder(View itemView) : base(itemView) {
            _titleTextView = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_expenseRatioText);
            _valueTextView = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_expenseRatioPercent);
            _infoIcon = itemView.FindViewById<AppCompatImageView>(Resource.Id.fundDetails_fundDetailsExpenseStarIcon);

            _parentView = itemView;
        }

        public void BindToItemData(IFundDetailsListItem data) {
            if (!(data is ExpenseRatioRow expenseRatioRow)) return;

            // The row's single label is what accessibility services read, because the icon is
            // hidden from them next.
            _parentView.ContentDescription = expenseRatioRow.AccessibilityLabel;

            // NoHideDescendants removes the icon and its children from the accessibility tree, so
            // the icon is not announced on its own.
            _infoIcon.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
            // A new listener is set on every bind and replaces the one from the previous item.
            // Taps therefore always call the action of the row currently bound.
            _parentView.SetOnClickListener(new ViewClickListener(expenseRatioRow.OnInfoButtonPressed));
            _titleTextView.Text = expenseRatioRow.Title;
            // The value is set as spannable text so that its formatting is kept.
            _valueTextView.SetText(expenseRatioRow.Value.ToSpannableString(), TextView.BufferType.Spannable);
        }
    }
}
