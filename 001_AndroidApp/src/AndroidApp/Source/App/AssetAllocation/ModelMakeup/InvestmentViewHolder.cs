/*
 * Shows one investment row in the model makeup list. It has a name, expense ratio, model
 * percentage, and, for owned models, the actual percentage and balance. Rows alternate their
 * background by their index within their subcategory. The adapter passes that index in. The
 * adapter also calls OnViewRecycled to dispose the per-bind CompositeDisposable. SetColumnWidths
 * takes a list of column types and pixel widths and applies each width to its matching text view,
 * so the columns line up.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util.Listeners;
using Shared.Source.App.AssetAllocation.ModelMakeup;
using System.Collections.Generic;
using System.Reactive.Disposables;
using static Shared.Source.App.AssetAllocation.ModelMakeup.TopCategory;

namespace AndroidApp.Source.App.AssetAllocation.ModelMakeup {
    public class InvestmentViewHolder : RecyclerView.ViewHolder {
        private readonly View _item;
        private readonly View _investmentBackground;
        private readonly AppCompatTextView _name;
        private readonly AppCompatTextView _expenseRatio;
        private readonly AppCompatTextView _modelPercentage;
        private readonly AppCompatTextView _actualPercentage;
        private readonly AppCompatTextView _balance;
        private readonly ConstraintLayout _detailsList;

        /// <summary>
        /// This is created fresh on every bind and disposed both on rebind and on recycle.
        /// </summary>
        private CompositeDisposable _disposable;

        public static InvestmentViewHolder Inflate(ViewGroup parent) {
            // Returns null if the inflater or the inflated view is null. The adapter passes that
            // result straight through.
            var view = LayoutInflater.From(parent.Context)
                ?.Inflate(Resource.Layout.investment_list_item, parent, false);
            if (view != null) {
                return new InvestmentViewHolder(view);
            }

            return null;
        }

        /// <summary>
        /// Entries are applied in list order. If a column appears twice, the later width wins.
        /// </summary>
        public void SetColumnWidths(List<(ColumnType, int)> widths) {
            foreach (var (type, width) in widths) {
                SetColumnWidth(type, width);
            }
        }

        public void OnViewRecycled() {
            _disposable.Dispose();
        }

        // Data binding
        public void BindToItemData(IModelMakeupListItem data, int position, bool isOwned) {
            if (!(data is Investment investment)) return;

            // The previous bind's subscriptions are disposed before a new container is made, so
            // subscriptions from an earlier item never outlive the rebind.
            _disposable?.Dispose();
            _disposable = new CompositeDisposable();

            _name.Text = investment.Name;
            // The position is the index within the subcategory. The first investment has index 0,
            // so its background is hidden, and the second has index 1, so its background shows.
            // The pattern then alternates.
            _investmentBackground.Visibility = position % 2 == 1 ? ViewStates.Visible : ViewStates.Gone;

            _expenseRatio.Text = investment.ExpenseRatio;
            _modelPercentage.Text = investment.ModelGoalMixPercentage;

            // The actual percentage and balance texts are only written for owned models.
            if (isOwned == true) {
                _actualPercentage.Text = investment.ActualPercentage;
                _balance.Text = investment.Balance;
            }

            _item.ContentDescription = investment.AccessibilityLabel;
            // The whole row is the click target, and each bind replaces the listener with one for
            // the current investment.
            _item.SetOnClickListener(new ViewClickListener(investment.OnItemPressedAction));
        }

        // Setup
        private InvestmentViewHolder(View itemView) : base(itemView) {
            _item = itemView;

            _investmentBackground = itemView.FindViewById<View>(Resource.Id.investmentsModelMakeup_backgroundColoredView);
            _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.investmentsModelMakeup_nameText);
            _expenseRatio = itemView.FindViewById<AppCompatTextView>(Resource.Id.investmentsModelMakeup_expenseRatio);
            _modelPercentage = itemView.FindViewById<AppCompatTextView>(Resource.Id.investmentsModelMakeup_modelPercentage);
            _actualPercentage = itemView.FindViewById<AppCompatTextView>(Resource.Id.investmentsModelMakeup_actualPercentage);
            _balance = itemView.FindViewById<AppCompatTextView>(Resource.Id.investmentsModelMakeup_balance);

            _detailsList = itemView.FindViewById<ConstraintLayout>(Resource.Id.investmentModelMakeup_detailsList);
        }

        // Column Widths
        private void SetColumnWidth(ColumnType type, int width) {
            // Column types with no case here are ignored.
            switch (type) {
                case ColumnType.ExpenseRatio:
                    UpdateWidth(_expenseRatio, width);
                    break;
                case ColumnType.ModelPercentage:
                    UpdateWidth(_modelPercentage, width);
                    break;
                case ColumnType.ActualPercentage:
                    UpdateWidth(_actualPercentage, width);
                    break;
                case ColumnType.Balance:
                    UpdateWidth(_balance, width);
                    break;
            }
        }

        private void UpdateWidth(View v, int w) {
            var layoutParams = v.LayoutParameters;
            // A view that has no layout params yet is left unchanged.
            if (layoutParams == null) return;

            layoutParams.Width = w;
            // The params object is assigned back, because changing its Width alone does not make
            // the view lay itself out again.
            v.LayoutParameters = layoutParams;
        }
    }
}
