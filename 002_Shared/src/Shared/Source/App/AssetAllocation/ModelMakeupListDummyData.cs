/*
 * Builds a fixed, hard coded model makeup list shaped like the list the view model maps from API
 * data. The ring chart comes first, then each top category row followed by its sub category rows
 * and their investments. The isOwned flag only decides whether the owned columns, actual
 * percentage and balance, get sample text or stay null. Every other value is the same on each
 * call.
 */
using System;
using System.Collections.Generic;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.App.AssetAllocation.ModelMakeup;
using Shared.Resources.Localization;

namespace Shared.Source.App.AssetAllocation
{
    /// <summary>
    /// Holds no state; each call builds fresh row objects, so changes made to one returned list do
    /// not reach the rows of another call.
    /// </summary>
    public static class ModelMakeupListDummyData
    {
        /// <summary>
        /// Returns a new list on every call. The view model passes the same isOwned value to its
        /// ownership stream, so the flag it publishes agrees with whether the sample rows carry
        /// owned values.
        /// </summary>
        public static List<IModelMakeupListItem> SetUpDummyInvestments(bool isOwned)
        {
            // Rows use object initializers and the parameterless Investment constructor, so these
            // strings are final display text and are not formatted from decimals.
            // ShowOwnedColumns, the category type fields and the press action keep their default
            // values. Each TopCategory Count equals the number of Investment rows listed under it:
            // 5 for stock, 3 for bond and 1 for capital preservation. The live mapping counts the
            // same way, by investments rather than by sub categories.
            return new List<IModelMakeupListItem>
            {
                new ModelMakeupRingChart
                {
                    // Chart slices come from the fund details fixture and are independent of the
                    // percentages in the rows below; the title is set to the same default the
                    // class already holds.
                    AssetTopCategories = FundDetailsDummyData.GetChartData(),
                    ChartKeyTitle = LocalizedStrings.ModelMakeup_Chart_Title
                },

                new TopCategory
                {
                    Name = "Stock",
                    Count = 5,
                    CategoryColor = AssetTopCategory.Color.Noble
                },

                new SubCategory
                {
                    Name = "U.S. Stock",
                    CategoryColor = AssetTopCategory.Color.Noble
                },

                new Investment
                {
                    Name = "GM Fidelity Large Cap Growth R6",
                    ExpenseRatio = "0.16%",
                    ModelGoalMixPercentage = "4.00%",
                    ActualPercentage = isOwned ? "4.12%" : null,
                    Balance = isOwned ? "$6,090.77" : null
                },

                new Investment
                {
                    Name = "GM Fidelity Mid Cap Index",
                    ExpenseRatio = "0.09%",
                    ModelGoalMixPercentage = "3.00%",
                    ActualPercentage = isOwned ? "3.07%" : null,
                    Balance = isOwned ? "$4,541.27" : null
                },

                new Investment
                {
                    Name = "GM Fidelity Small Cap Index",
                    ExpenseRatio = "1.2%",
                    ModelGoalMixPercentage = "6.00%",
                    ActualPercentage = isOwned ? "5.88%" : null,
                    Balance = isOwned ? "$0.00" : null
                },

                new SubCategory
                {
                    Name = "International Stock",
                    CategoryColor = AssetTopCategory.Color.Noble
                },
                new Investment
                {
                    Name = "GM Vanguard Value Index Adm B",
                    ExpenseRatio = "0.25%",
                    ModelGoalMixPercentage = "8.00%",
                    ActualPercentage = isOwned ? "8.18%" : null,
                    Balance = isOwned ? "$12,082.94" : null
                },
                new Investment
                {
                    Name = "GM American Funds Capital Inc Bldr R6",
                    ExpenseRatio = "0.09%", 
                    ModelGoalMixPercentage = "3.00%",
                    ActualPercentage = isOwned ? "3.01%" : null,
                    Balance = isOwned ? "$4,442.12" : null
                },
                new TopCategory
                {
                    Name = "Bond",
                    Count = 3,
                    CategoryColor = AssetTopCategory.Color.Iris
                },
                new SubCategory
                {
                    Name = "U.S. Bond",
                    CategoryColor = AssetTopCategory.Color.Iris
                },
                new Investment
                {
                    Name = "GM Fidelity International Index",
                    ExpenseRatio = "1.2%",
                    ModelGoalMixPercentage = "2.00%",
                    ActualPercentage = isOwned ? "2.04%" : null,
                    Balance = isOwned ? "$3,009.64" : null
                },
                new Investment
                {
                    Name = "GM Vanguard Interim-Term Treas Index Adm",
                    ExpenseRatio = "0.09%",
                    ModelGoalMixPercentage = "28.00%",
                    ActualPercentage = isOwned ? "27.81%" : null,
                    Balance = isOwned ? "$41,066.63" : null
                },
                new Investment
                {
                    Name = "GM Western Asset Core Bond I",
                    ExpenseRatio = "1.2%",
                    ModelGoalMixPercentage = "27.00%",
                    ActualPercentage = isOwned ? "26.81%" : null,
                    Balance = isOwned ? "$39,563.67" : null
                },
                new TopCategory { 
                    Name = "Capital Preservation",
                    Count = 1,
                    CategoryColor = AssetTopCategory.Color.Coral
                },
                new SubCategory
                {
                    Name = "Capital Preservation",
                    CategoryColor = AssetTopCategory.Color.Coral
                },
                new Investment
                {
                    Name = "GM Vanguard Federal Money Market Inv",
                    ExpenseRatio = "25.00%",
                    ModelGoalMixPercentage = "25.00%",
                    ActualPercentage = isOwned ? "27.81%" : null,
                    Balance = isOwned ? "$41,066.63" : null
                }
            };
        }
    }
}
