/*
 * Shows formatted activity-history entries as rows of a RecyclerView. The adapter keeps the
 * current entry list, and SetItems replaces that list whole and refreshes the view.
 * OnCreateViewHolder inflates one row layout per holder, and OnBindViewHolder passes the entry at
 * the row's position to that holder. The holder copies four strings into its text views and
 * collapses the subtitle view when there is no subtitle.
 */
using System.Collections.Generic;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.ActivityHistory;

namespace AndroidApp.Source.App.ActivityHistory
{
    public class ActivityHistoryEntryRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Starts empty, so ItemCount is 0 and nothing binds before the first SetItems call.
        /// </summary>
        private List<FormattedActivityHistoryEntry> _items = new List<FormattedActivityHistoryEntry>();

        public override int ItemCount => _items.Count;

        public void SetItems(List<FormattedActivityHistoryEntry> items)
        {
            // A null argument becomes an empty list, so ItemCount and indexing never touch null; a
            // non-null list is kept by reference, not copied.
            _items = items ?? new List<FormattedActivityHistoryEntry>();
            // Full refresh: no diff between the old and new lists is computed, so every visible
            // row is rebound.
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
            EntryViewHolder.Inflate(parent);

        /// <summary>
        /// The as-cast plus null-conditional means a holder of any other type is skipped silently
        /// instead of throwing.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as EntryViewHolder)?.BindToItemData(_items[position]);
        }

        public class EntryViewHolder : RecyclerView.ViewHolder
        {
            private readonly AppCompatTextView _name;
            private readonly AppCompatTextView _date;
            private readonly AppCompatTextView _amount;
            private readonly AppCompatTextView _subtitleAmount;

            public static EntryViewHolder Inflate(ViewGroup parent)
            {
                // Passing parent with attachToRoot false gives the row the parent's layout params
                // while leaving RecyclerView to attach it itself.
                var itemView = LayoutInflater
                    .From(parent.Context)
                    .Inflate(Resource.Layout.activity_history_entry_list_item, parent, false);

                return new EntryViewHolder(itemView);
            }

            /// <summary>
            /// Private, so holders are only created through Inflate with the row layout that
            /// contains these four ids.
            /// </summary>
            private EntryViewHolder(View itemView) : base(itemView)
            {
                _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.entry_name);
                _date = itemView.FindViewById<AppCompatTextView>(Resource.Id.entry_date);
                _amount = itemView.FindViewById<AppCompatTextView>(Resource.Id.entry_amount);
                _subtitleAmount = itemView.FindViewById<AppCompatTextView>(Resource.Id.entry_subtitle_amount);
            }

            public void BindToItemData(FormattedActivityHistoryEntry entry)
            {
                _name.Text = entry.EntryName;
                _date.Text = entry.Date;
                _amount.Text = entry.MainAmount;
                _subtitleAmount.Text = entry.SubtitleAmount;
                // Gone rather than Invisible, so a null or empty subtitle takes no space in the
                // row.
                _subtitleAmount.Visibility = string.IsNullOrEmpty(entry.SubtitleAmount) ? ViewStates.Gone : ViewStates.Visible;
            }
        }
    }
}
