/*
 * Describes a top-category heading in the all-funds list along with its sortable column headers.
 * Each Header starts with three single-value replay streams, all primed with false, so a view that
 * subscribes at any time immediately receives the current selected-background and chevron states.
 * The internal selection and sort fields sit beside those streams for code in the same assembly to
 * update; nothing in this file pushes new values after construction. The enum lists the eight
 * sortable columns, one per Header field.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.AllFundsList
{
    public class TopCategory : IAllFundsListItem, IListDataSourceItem, ITopCategory
    {
        public string Name;
        /// <summary>
        /// Count is held as display text, not as a number.
        /// </summary>
        public string Count;
        public AssetTopCategory.Color Color;
        public ItemType Type => ItemType.TopCategory;

        public void OnCategoryPressed()
        {
        }

        public void OnHeaderPressed(ColumnType type)
        {
        }

        /// <summary>
        /// One header per sortable column; readonly so the instances, and the streams views
        /// subscribe to, stay the same for the life of this category.
        /// </summary>
        public readonly Header ExpenseRatio = new Header { ColumnName = "*EXPENSE RATIO*", Type = ColumnType.ExpenseRatio };
        public readonly Header MorningStarRating = new Header { ColumnName = "*MORNINGSTAR*", Type = ColumnType.MorningstarRating };
        public readonly Header ReturnYtd = new Header { ColumnName = "*YTD RETURN*", Type = ColumnType.ReturnYtd };
        public readonly Header Return1Year = new Header { ColumnName = "*1 YR RETURN*", Type = ColumnType.Return1Year };
        public readonly Header Return3Year = new Header { ColumnName = "*3 YR RETURN*", Type = ColumnType.Return3Year };
        public readonly Header Return5Year = new Header { ColumnName = "*5 YR RETURN*", Type = ColumnType.Return5Year };
        public readonly Header Return10Year = new Header { ColumnName = "*10 YR RETURN*", Type = ColumnType.Return10Year };
        public readonly Header SinceInception = new Header { ColumnName = "*SINCE INCEPTION*", Type = ColumnType.SinceInception };

        public class Header
        {
            /// <summary>
            /// Read-only views over the subjects below, so subscribers can observe values but
            /// cannot push them.
            /// </summary>
            public IObservable<bool> ShowSelectedBackground => ShowSelectedBackgroundSubject;
            public IObservable<bool> ShowDownChevron => ShowDownChevronSubject;
            public IObservable<bool> ShowUpChevron => ShowUpChevronSubject;

            public string ColumnName;
            internal ColumnType Type;
            /// <summary>
            /// IsSelected and IsSortingDown hold sort state as plain fields; setting them does not
            /// by itself emit anything on the subjects.
            /// </summary>
            internal bool IsSelected;
            internal bool IsSortingDown;

            /// <summary>
            /// Buffer size 1 means a late subscriber gets only the most recent value, not the full
            /// history.
            /// </summary>
            internal readonly ReplaySubject<bool> ShowSelectedBackgroundSubject = new ReplaySubject<bool>(1);
            internal readonly ReplaySubject<bool> ShowDownChevronSubject = new ReplaySubject<bool>(1);
            internal readonly ReplaySubject<bool> ShowUpChevronSubject = new ReplaySubject<bool>(1);

            public Header()
            {
                // Seeding false here means a subscriber never waits for a first value; without it,
                // the icons would have no initial state until something called OnNext.
                ShowDownChevronSubject.OnNext(false);
                ShowUpChevronSubject.OnNext(false);
                ShowSelectedBackgroundSubject.OnNext(false);
            }
        }

        public enum ColumnType
        {
            ExpenseRatio,
            MorningstarRating,
            ReturnYtd,
            Return1Year,
            Return3Year,
            Return5Year,
            Return10Year,
            SinceInception
        }
    }
}
