/*
 * Top-category heading for the model-makeup list, with a category type, colour, name and fund
 * count. It supplies accessibility labels for the title row and for owned or available column
 * headers, plus four column headers whose names are localized headings in upper case.
 */
using Shared.Resources.Localization;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.ModelMakeup
{
    public class TopCategory : IModelMakeupListItem, IListDataSourceItem, ITopCategory
    {
        public FundDetailsModel.AssetTopCategory TopCategoryType;
        public List.AssetTopCategory.Color CategoryColor;
        public string Name;
        public int Count;


        public ItemType Type => ItemType.TopCategory;

        /// <summary>
        /// The format receives Count first, then Name.
        /// </summary>
        public string GetTitleRowHeaderAccessibilityLabel() =>
            string.Format(AccessibilityStrings.ModelMakeup_CategoryName, Count, Name);

        public string GetColumnHeaderAccessibiltyLabel(bool isOwned) =>
            isOwned
                ? AccessibilityStrings.ModelMakeup_Heading_Owned
                : AccessibilityStrings.ModelMakeup_Heading_Available;

        /// <summary>
        /// Headers are built when the object is created, so ToUpper uses the current culture at
        /// that moment; unlike the all-funds headers these are plain fields with no selection
        /// streams.
        /// </summary>
        public Header ExpenseRatio = new Header { ColumnName = LocalizedStrings.ModelMakeup_ExpRatio_Heading.ToUpper(), Type = ColumnType.ExpenseRatio };
        public Header ModelPercentage = new Header { ColumnName = LocalizedStrings.ModelMakeup_Fund_Model_Percent_Heading.ToUpper(), Type = ColumnType.ModelPercentage };
        public Header ActualPercentage = new Header { ColumnName = LocalizedStrings.ModelMakeup_Funds_Actual_Percentage_Heading.ToUpper(), Type = ColumnType.ActualPercentage };
        public Header Balance = new Header { ColumnName = LocalizedStrings.ModelMakeup_Balance_Heading.ToUpper(), Type = ColumnType.Balance };

        public class Header
        {
            public string ColumnName;
            internal ColumnType Type;
        }

        public enum ColumnType
        {
            ExpenseRatio,
            ModelPercentage,
            ActualPercentage,
            Balance
        }
    }
}
