/*
 * Defines the row types of the model makeup list: an error row, an investment row, the ring chart
 * header and a sub category header. Each row reports its ItemType so a list can tell the rows
 * apart. Investment turns raw decimals into display strings once, in its constructor. Its
 * accessibility label then reads those stored strings.
 */
using System;
using Shared.Source.App.AssetAllocation.List;
using Shared.Resources.Localization;
using static Shared.Source.GraphQL.AppModels.FundDetailsModel;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using AssetTopCategory = Shared.Source.GraphQL.AppModels.FundDetailsModel.AssetTopCategory;

namespace Shared.Source.App.AssetAllocation.ModelMakeup
{
    /// <summary>
    /// Carries no data; its ItemType alone marks the row as the error row.
    /// </summary>
    public class ErrorRow : IModelMakeupListItem, IErrorState
    {
        public ItemType Type => ItemType.Error;
    }

    #region Strings
    public class Investment : IModelMakeupListItem, IInvestment
    {
        public string Name;
        public string ExpenseRatio;
        public string ModelGoalMixPercentage;
        public string ActualPercentage;
        public string Balance;

        /// <summary>
        /// Zero based position of the row among the investments of its sub category, as passed by
        /// the caller.
        /// </summary>
        public int IndexWIthinSubCategory;
        
        public Action OnItemPressedAction;
        public ItemType Type => ItemType.Investment;
        /// <summary>
        /// True only when the balance given to the constructor is above zero; picks the
        /// accessibility format below.
        /// </summary>
        public bool ShowOwnedColumns;
        public AssetTopCategory TopCategoryType;
        public SubAssetCategory SubCategoryType;
        /// <summary>
        /// The owned format takes five values and the available one takes three, so
        /// ActualPercentage and Balance, which are null for unowned rows, never reach the label.
        /// </summary>
        public string AccessibilityLabel => ShowOwnedColumns ?
                                                        string.Format(AccessibilityStrings.ModelMakeup_Individual_Investment_Owned, Name, ExpenseRatio, ModelGoalMixPercentage, ActualPercentage, Balance) :
                                                        string.Format(AccessibilityStrings.ModelMakeup_Individual_Investment_Available, Name, ExpenseRatio, ModelGoalMixPercentage);
        public Investment(string name, AssetTopCategory topCategory, SubAssetCategory subCategory, Action itemPressedAction, int indexWithinSubCategory, decimal goalMixPercentage, decimal? actualPercentage, decimal? balance, decimal? expenseRatio)
        {
            Name = name;
            TopCategoryType = topCategory;
            SubCategoryType = subCategory;
            OnItemPressedAction = itemPressedAction;
            IndexWIthinSubCategory = indexWithinSubCategory;

            // A null balance counts as 0, so a null balance and a zero balance both mean not
            // owned.
            var ownershipStatus = balance.GetValueOrDefault(0) > 0;
            var expenseRatioIsGreaterThanZero = expenseRatio.GetValueOrDefault(0) > 0;
            var actualPercentageGreaterThanZero = actualPercentage.GetValueOrDefault(0) > 0;

            ShowOwnedColumns = ownershipStatus;
            // A null, zero or negative ratio shows the localized not available text instead of a
            // percentage.
            ExpenseRatio = expenseRatioIsGreaterThanZero ? expenseRatio.ToPercentValueString() : LocalizedStrings.NotAvailable;
            ModelGoalMixPercentage = goalMixPercentage.ToPercentValueString();
            // Example: a balance of 500 with a null actual percentage gives not available, while a
            // balance of 0 gives null whatever the percentage is.
            ActualPercentage = ownershipStatus ? ((actualPercentageGreaterThanZero ? actualPercentage.ToPercentValueString() : LocalizedStrings.NotAvailable)) : null;
            Balance = ownershipStatus ? balance.GetValueOrDefault(0).ToDollarValueString() : null;
        }

        /// <summary>
        /// Used by object initializers, which set the display strings directly and skip the
        /// formatting above; ShowOwnedColumns then stays false unless it is set.
        /// </summary>
        public Investment()
        {
        }
    }

    public class ModelMakeupRingChart : IModelMakeupListItem, IRingChart
    {
        public static bool ShouldDisplayInvestmentsButton => false;
        public string ChartKeyTitle = LocalizedStrings.ModelMakeup_Chart_Title;
        public ListDataSource<List.AssetTopCategory> AssetTopCategories;
        public string SeeInvestmentsButtonText;
        public ItemType Type => ItemType.RingChart;
        public string ChartKeyTitleAutomationId => AutomationIdentifiers.ModelMakeup_Chart_Title;
    }

    public class SubCategory : IModelMakeupListItem, ISubCategory
    {
        public SubAssetCategory SubCategoryType;
        public AssetTopCategory ParentTopCategoryType;
        public List.AssetTopCategory.Color CategoryColor;
        public string Name;
        public ItemType Type => ItemType.SubCategory;
        /// <summary>
        /// Reads Name on each access, so the label announces the uppercased name that the mapper
        /// stores.
        /// </summary>
        public string AccessibilityLabel => string.Format(AccessibilityStrings.ModelMakeup_Subcategory, Name);
    }
    #endregion
}
