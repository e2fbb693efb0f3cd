/*
 * Holds the two tabs of performance rows on fund details, each a list of title, percent and
 * divider items, plus localized tab titles and tab accessibility text. Every item type builds its
 * accessibility label on read and can have extra text appended through
 * SetAdditionalAccessibilityLabel, which the shared interface exposes so callers can tag items in
 * either list the same way. Title and percent items fall back to a generated label when none was
 * set; dividers stay silent unless given one.
 */
using System.Collections.Generic;
using Shared.Resources.Localization;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class PerformanceData : IFundDetailsListItem, IListDataSourceItem
    {
        public List<IPerformanceItem> Tab1PerformanceItems;
        public List<IPerformanceItem> Tab2PerformanceItems;

        public string Tab1Title => LocalizedStrings.FundDetails_Performance_QuarterEnd_Tab;
        public string Tab2Title => LocalizedStrings.FundDetails_Performance_MonthEnd_Tab;

        public string SectionStartAccessibilityLabel => AccessibilityStrings.InvestmentDetail_PerformanceSection_Intro;

        public ItemType Type => ItemType.PerformanceData;

        public string GetTabAccessibilityLabel(string tabTitle, bool isSelected)
        {
            // isSelected chooses between the selected and not-selected formats, each filled with
            // the tab title.
            return string.Format(isSelected ? AccessibilityStrings.InvestmentDetail_PerformanceTab_Selected : AccessibilityStrings.InvestmentDetail_PerformanceTab_NotSelected, tabTitle);
        }

        /// <summary>
        /// Being a struct, a copy held in a variable of this type is independent; calls made
        /// through IPerformanceItem act on the boxed instance stored in the list.
        /// </summary>
        public struct PerformanceTitle : IPerformanceItem
        {
            public string Title;
            public string AsOfDate;
            private string _accessibilityLabel;
            public string AccessibilityLabel
            {
                get
                {
                    // The first read with no label stores the generated default in the backing
                    // field, so later changes to Title or AsOfDate no longer change the label
                    // unless it is set back to empty.
                    if (string.IsNullOrEmpty(_accessibilityLabel))
                    {
                        _accessibilityLabel = GetDefaultAccessibilityLabel();
                    }

                    if (string.IsNullOrEmpty(_additionalAccessibilityLabel))
                    {
                        return _accessibilityLabel;
                    }
                    else
                    {
                        // Base label and additional text are joined with one space, e.g. "Base"
                        // and "Extra" give "Base Extra".
                        return _accessibilityLabel + " " + _additionalAccessibilityLabel;
                    }
                }
                // Setting null or empty makes the next read regenerate the default.
                set => _accessibilityLabel = value;
            }

            private string _additionalAccessibilityLabel;
            public void SetAdditionalAccessibilityLabel(string label)
            {
                _additionalAccessibilityLabel = label;
            }

            private string GetDefaultAccessibilityLabel()
            {
                return string.Format(AccessibilityStrings.InvestmentDetail_TableRow_Generic, Title, AsOfDate);
            }
        }

        public struct PerformancePercent : IPerformanceItem
        {
            public string Title;
            public StyleableString Percent;

            public string AccessibilityLabel
            {
                get
                {
                    if (string.IsNullOrEmpty(_accessibilityLabel))
                    {
                        _accessibilityLabel = GetDefaultAccessibilityLabel();
                    }

                    if (string.IsNullOrEmpty(_additionalAccessibilityLabel))
                    {
                        return _accessibilityLabel;
                    }
                    else
                    {
                        return _accessibilityLabel + " " + _additionalAccessibilityLabel;
                    }
                }
                set => _accessibilityLabel = value;
            }

            private string _accessibilityLabel;
            private string _additionalAccessibilityLabel;
            public void SetAdditionalAccessibilityLabel(string label)
            {
                _additionalAccessibilityLabel = label;
            }

            /// <summary>
            /// Marked readonly so it cannot modify the struct; it reads Percent's plain string, so
            /// Percent must be set before the label is read.
            /// </summary>
            private readonly string GetDefaultAccessibilityLabel()
            {
                return string.Format(AccessibilityStrings.InvestmentDetail_TableRow_Generic, Title, Percent.String);
            }
        }

        public struct PerformanceDivider : IPerformanceItem
        {
            private string _accessibilityLabel;

            public string AccessibilityLabel
            {
                get
                {
                    // With no base label the additional text is dropped and null is returned; with
                    // one, the additional text is appended after a space.
                    string value = string.IsNullOrEmpty(_accessibilityLabel) ? string.Empty : _accessibilityLabel + (string.IsNullOrEmpty(_additionalAccessibilityLabel) ? string.Empty : " " + _additionalAccessibilityLabel);
                    return string.IsNullOrEmpty(value) ? null : value;
                }
                set => _accessibilityLabel = value;
            }

            private string _additionalAccessibilityLabel;
            public void SetAdditionalAccessibilityLabel(string label)
            {
                _additionalAccessibilityLabel = label;
            }
        }

        /// <summary>
        /// Extends the list item contract with the one operation callers need across all three item
        /// kinds.
        /// </summary>
        public interface IPerformanceItem : IListDataSourceItem
        {
            void SetAdditionalAccessibilityLabel(string label);
        }
    }
}
