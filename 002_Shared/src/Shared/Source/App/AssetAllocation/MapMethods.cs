/*
 * Turns an asset-allocation Plan from the GraphQL models into the flat list of rows the asset list
 * shows, and finds one fund inside a stream of plans for a fund overview. MapAssetsListData walks
 * each top category in CurrentInvestments and emits rows in a fixed order: a top-category header
 * first, then for each sub-category a sub-category header followed by one Asset row per fund, and
 * last, for a Balanced category, a disclaimer row. Names, colors and accessibility text come from
 * the small mapping helpers further down, which share no state. A missing top category is shown as
 * Other, and only fund types Core, Model and Subfund are tappable and have a navigation
 * destination.
 */
using System;
using System.Linq;
using Shared.Resources.Localization;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.App.Base;
using static Shared.Source.GraphQL.AppModels.AssetAllocationsModel;
using Shared.Source.Util.Extensions;
using AssetTopCategory = Shared.Source.GraphQL.AppModels.AssetAllocationsModel.AssetTopCategory;

namespace Shared.Source.App.AssetAllocation
{
    public static partial class MapMethods
    {
        /// <summary>
        /// Entry point for the list. SelectMany concatenates each top category's rows in the plan's
        /// own order, giving one flat sequence with headers interleaved. The result is lazy, so
        /// each enumeration re-runs the mapping and builds new row objects.
        /// </summary>
        public static IEnumerable<IAssetListItem> MapAssetsListData(Plan apiData, Action<string, FundType?, AssetTopCategory> onItemPressed) =>
            apiData.CurrentInvestments.SelectMany(it => MapCategoryData(it, onItemPressed));

        public static IEnumerable<IAssetListItem> MapCategoryData(TopCategory apiData, Action<string, FundType?, AssetTopCategory> onItemPressed)
        {
            // The header row is added first so it precedes its sub-category and fund rows in the
            // flattened list.
            var returnValue = new List<IAssetListItem>
            {
                MapApiDataToTopCategoryViewData(apiData)
            };
            // A null Category is displayed as Other, and this non-null value is what each asset's
            // press callback receives.
            var category = apiData.Category ?? AssetTopCategory.Other;
            // ToList runs the sub-category mapping once, so AddRange and the Any check below see
            // the same row objects instead of mapping everything twice.
            var assets = apiData.SubCategories.SelectMany(it => MapSubcategoryData(it, category, onItemPressed)).ToList();
            returnValue.AddRange(assets);

            // Uses the raw nullable Category, so a null category never gets the disclaimer even
            // though it displays as Other. Sub-category header rows don't count: a Balanced
            // category whose sub-categories hold no funds yields no Asset rows and therefore no
            // disclaimer.
            var balancedDisclaimerNeeded = apiData.Category == AssetTopCategory.Balanced && assets.Any(it => it is Asset);
            if (balancedDisclaimerNeeded)
            {
                var disclaimer = LocalizedStrings.AssetAllocation_TopCategoryDisclaimer_Balanced;
                // The disclaimer row goes last, after every sub-category and fund of this top
                // category. Its accessibility label wraps the same text in the disclaimer-note
                // template.
                returnValue.Add(new AssetDisclaimer
                {
                    DisclaimerText = disclaimer,
                    DisclaimerAssessibilityString = MapApiDataToDisclaimerAssessibilityLabel(disclaimer)
                });
            }

            return returnValue;
        }

        /// <summary>
        /// Builds one sub-category block: the header row, then one Asset row per entry in Funds, in
        /// order. topCategory is used only so each fund's press callback can report which top
        /// category the fund belongs to. SubFunds nested inside a fund get no rows here.
        /// </summary>
        public static IEnumerable<IAssetListItem> MapSubcategoryData(SubCategory apiData, AssetTopCategory topCategory, Action<string, FundType?, AssetTopCategory> onItemPressed)
        {
            var returnValue = new List<IAssetListItem>()
            {
                MapApiDataToSubCategoryViewData(apiData)
            };
            var assets = apiData.Funds.Select(it => MapApiDataToAssetViewData(it, topCategory, onItemPressed));
            returnValue.AddRange(assets);
            return returnValue;
        }

        /// <summary>
        /// Yields only the top-category header items, one per entry in CurrentInvestments, with no
        /// sub-category or fund rows. These are the same view objects the full list uses as
        /// headers.
        /// </summary>
        public static IEnumerable<List.AssetTopCategory> MapTopCategoriesList(Plan apiData) => apiData.CurrentInvestments.Select(MapApiDataToTopCategoryViewData);

        /// <summary>
        /// Builds a header item. Display fields use the category with null replaced by Other, but
        /// TopCategoryType keeps the raw nullable value, so a missing category can still be told
        /// apart from a real Other. ChartData is Balance scaled by 100, so a Balance of 0.35 gives
        /// 35, while PercentValue and the accessibility label format the unscaled Balance.
        /// </summary>
        public static List.AssetTopCategory MapApiDataToTopCategoryViewData(TopCategory apiData)
        {
            var category = apiData.Category ?? AssetTopCategory.Other;
            return new List.AssetTopCategory
            {
                CategoryColor = MapApiDataToTopCategoryColor(category),
                LongName = MapApiDataToTopCategoryLongName(category),
                ChartData = apiData.Balance * 100,
                PercentValue = apiData.Balance.ToPercentValueString(),
                ShortName = MapApiDataToTopCategoryShortName(category),
                TopCategoryType = apiData.Category,
                CategorySectionHeaderAssessiblityLabel = MapApiDataToTopCategorySectionHeaderAssessibilityLabel(category, apiData.Balance),
                CategoryBreakdownIntroAccessibilityLabel = AccessibilityStrings.AssetAllocation_BreakdownHeaderHint
            };
        }

        /// <summary>
        /// Both the visible name and the accessibility label come from MapApiDataToSubCategoryName,
        /// so they always show the same sub-category text.
        /// </summary>
        public static AssetSubCategory MapApiDataToSubCategoryViewData(SubCategory apiData) =>
            new AssetSubCategory
            {
                CategoryName = MapApiDataToSubCategoryName(apiData),
                AccessibilityLabel = MapApiDataToSubcategorySectionAssessibilityLabel(apiData)
            };


        /// <summary>
        /// Builds one fund row, with tappability decided by fund type. A tappable row gets a
        /// closure that calls onItemPressed with the fund's Id, its Type and the owning top
        /// category. Any other row gets an empty action, so OnItemPressed is never null. A null
        /// Balance leaves the Balance text null and puts an empty value into the accessibility
        /// label.
        /// </summary>
        public static Asset MapApiDataToAssetViewData(Fund apiData, AssetTopCategory topCategory, Action<string, FundType?, AssetTopCategory> onItemPressed)
        {
            var showChevron = MapAssetTypeToTappable(apiData.Type);
            var itemPressedAction =
                showChevron ? new Action(() => onItemPressed(apiData.Id, apiData.Type, topCategory)) : () => { };
            return new Asset
            {
                Name = apiData.Name,
                Balance = apiData.Balance?.ToDollarValueString(),
                AccessibilityLabel = MapApiDataToAssetAssessibilityLabel(apiData.Name, apiData.Balance),
                OnItemPressed = itemPressedAction,
                ShowChevron = showChevron
            };
        }

        /// <summary>
        /// Color for a top category from the asset-allocation model, whose member is spelled
        /// Capitalpreservation. Any value without its own case falls to Berry, the same color as
        /// Other.
        /// </summary>
        public static List.AssetTopCategory.Color MapApiDataToTopCategoryColor(this AssetTopCategory category)
        {
            switch (category)
            {
                case AssetTopCategory.Balanced:
                    return List.AssetTopCategory.Color.Sky;
                case AssetTopCategory.Bond:
                    return List.AssetTopCategory.Color.Iris;
                case AssetTopCategory.Capitalpreservation:
                    return List.AssetTopCategory.Color.Coral;
                case AssetTopCategory.Stock:
                    return List.AssetTopCategory.Color.Noble;
                case AssetTopCategory.Other:
                    return List.AssetTopCategory.Color.Berry;
                default:
                    return List.AssetTopCategory.Color.Berry;
            }
        }


        /// <summary>
        /// Long localized name. The discard arm maps values outside the five named members to the
        /// Other text. It feeds the header item, the fund overview and the accessibility templates
        /// below.
        /// </summary>
        public static string MapApiDataToTopCategoryLongName(this AssetTopCategory category) => category switch
        {
            AssetTopCategory.Balanced => LocalizedStrings.AssetAllocation_TopCategory_Long_Balanced,
            AssetTopCategory.Bond => LocalizedStrings.AssetAllocation_TopCategory_Long_Bond,
            AssetTopCategory.Capitalpreservation => LocalizedStrings.AssetAllocation_TopCategory_Long_CapPres,
            AssetTopCategory.Other => LocalizedStrings.AssetAllocation_TopCategory_Long_Other,
            AssetTopCategory.Stock => LocalizedStrings.AssetAllocation_TopCategory_Long_Stock,
            _ => LocalizedStrings.AssetAllocation_TopCategory_Long_Other,
        };


        /// <summary>
        /// Short localized name for the header item, with the same fallback to the Other text.
        /// </summary>
        public static string MapApiDataToTopCategoryShortName(this AssetTopCategory category) => category switch
        {
            AssetTopCategory.Balanced => LocalizedStrings.AssetAllocation_TopCategory_Short_Balanced,
            AssetTopCategory.Bond => LocalizedStrings.AssetAllocation_TopCategory_Short_Bond,
            AssetTopCategory.Capitalpreservation => LocalizedStrings.AssetAllocation_TopCategory_Short_CapPres,
            AssetTopCategory.Other => LocalizedStrings.AssetAllocation_TopCategory_Short_Other,
            AssetTopCategory.Stock => LocalizedStrings.AssetAllocation_TopCategory_Short_Stock,
            _ => LocalizedStrings.AssetAllocation_TopCategory_Short_Other,
        };


        /// <summary>
        /// Reads the category from the SubCategory object and maps it to a localized label case by
        /// case. Every branch overwrites the initial value before it is returned.
        /// </summary>
        public static string MapApiDataToSubCategoryName(SubCategory apiData)
        {
            var localizedSubCategory = "";
            switch (apiData.Category)
            {

                case SubAssetCategory.Annuity:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_Annuity;
                    break;
                case SubAssetCategory.Brokerageaccount:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_BrokerageAccount;
                    break;
                case SubAssetCategory.Companystock:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_CompanyStock;
                    break;
                case SubAssetCategory.Globalstock:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_GlobalStock;
                    break;
                case SubAssetCategory.Highyieldbond:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_HighYieldBond;
                    break;
                case SubAssetCategory.Inflationprotectedbond:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_InflationProtectedBond;
                    break;
                case SubAssetCategory.Insurance:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_Insurance;
                    break;
                case SubAssetCategory.Internationalbond:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_InternationalBond;
                    break;
                case SubAssetCategory.Internationalstock:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_InternationalStock;
                    break;
                case SubAssetCategory.Moneymarket:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_MoneyMarket;
                    break;
                case SubAssetCategory.Nontraditionalequity:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_NontraditionalEquity;
                    break;
                case SubAssetCategory.Other:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_Other;
                    break;
                case SubAssetCategory.Regionalstock:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_RegionalStock;
                    break;
                case SubAssetCategory.Sectorstock:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_SectorStock;
                    break;
                case SubAssetCategory.Stablevalue:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_StableValue;
                    break;
                case SubAssetCategory.Targetdate:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_TargetDate;
                    break;
                case SubAssetCategory.Targetrisk:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_TargetRisk;
                    break;
                case SubAssetCategory.Unclassified:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_Unclassified;
                    break;
                case SubAssetCategory.Usbond:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_USBond;
                    break;
                case SubAssetCategory.Usstock:
                    localizedSubCategory = LocalizedStrings.AssetAllocation_SubCategory_USStock;
                    break;

                default:
                    // No case matched, so the label is the category's plain ToString text rather
                    // than a localized string or Other.
                    localizedSubCategory = apiData.Category.ToString();
                    break;
            }
            return localizedSubCategory;
        }

        /// <summary>
        /// Projects each emitted Plan to the FundOverview of the fund whose Id equals fundId. For
        /// every sub-category it checks Funds first, then, through Concat, the SubFunds one level
        /// inside each of those funds; deeper nesting is not searched. Every match is emitted, so a
        /// plan yields nothing when the Id is absent and several overviews when it appears more
        /// than once. Each new Plan from the source is searched again. Category text and color fall
        /// back to Other when the top category is null.
        /// </summary>
        public static IObservable<FundDetailsViewModel.FundOverview> SelectFund(this IObservable<Plan> assetAllocationData, string fundId) =>
            from plan in assetAllocationData
            from topCategory in plan.CurrentInvestments
            from subCategory in topCategory.SubCategories
            from fund in
                subCategory.Funds
                .Where(fund => fund.Id == fundId)
                .Select(x => new FundDetailsViewModel.FundOverview
                {
                    Fund = x,
                    TopCategory = MapApiDataToTopCategoryLongName(topCategory.Category ?? AssetTopCategory.Other),
                    TopCategoryColor = MapApiDataToTopCategoryColor(topCategory.Category ?? AssetTopCategory.Other),
                    SubCategory = MapApiDataToSubCategoryName(subCategory)
                })
                .Concat(from subFund in subCategory.Funds
                        from fund in subFund.SubFunds
                        .Where(fund => fund.Id == fundId)
                        .Select(x => new FundDetailsViewModel.FundOverview
                        {
                            Fund = x,
                            TopCategory = MapApiDataToTopCategoryLongName(topCategory.Category ?? AssetTopCategory.Other),
                            TopCategoryColor = MapApiDataToTopCategoryColor(topCategory.Category ?? AssetTopCategory.Other),
                            SubCategory = MapApiDataToSubCategoryName(subCategory)
                        })
                        select fund)
            select fund;
        
        /// <summary>
        /// The template receives the balance as a percent string first and the long category name
        /// second, so its placeholders must follow that order.
        /// </summary>
        public static string MapApiDataToTopCategorySectionHeaderAssessibilityLabel(this AssetTopCategory category, decimal balance) =>
            string.Format(AccessibilityStrings.AssetAllocation_CategorySectionHeader, balance.ToPercentValueString(), MapApiDataToTopCategoryLongName(category));

        /// <summary>
        /// Takes the same arguments in the same order as the section header, but fills the
        /// asset-mix chart-key template.
        /// </summary>
        private static string MapApiDataToChartCategoryKeyAssessibilityLabel(AssetTopCategory category, decimal balance) =>
            string.Format(AccessibilityStrings.AssetAllocation_AssetMixCategoryKey, balance.ToPercentValueString(), MapApiDataToTopCategoryLongName(category));

        /// <summary>
        /// Wraps the localized sub-category name in the sub-category section template, so the
        /// screen-reader text matches the visible header.
        /// </summary>
        private static string MapApiDataToSubcategorySectionAssessibilityLabel(SubCategory apiData) =>
            string.Format(AccessibilityStrings.AssetAllocation_SubcategorySectionHeader, MapApiDataToSubCategoryName(apiData));

        /// <summary>
        /// Wraps the disclaimer text in the disclaimer-note template for screen readers.
        /// </summary>
        private static string MapApiDataToDisclaimerAssessibilityLabel(string disclaimer) =>
            string.Format(AccessibilityStrings.AssetAllocation_DisclaimerNote, disclaimer);

        /// <summary>
        /// The template gets the fund name, then its dollar balance. With no balance the second
        /// slot is an empty string, so the label still formats.
        /// </summary>
        private static string MapApiDataToAssetAssessibilityLabel(string assetName, decimal? balance)
        {
            var template = AccessibilityStrings.AssetAllocation_IndividualInvestment;
            var value = balance?.ToDollarValueString() ?? string.Empty;
            return string.Format(template, assetName, value);
        }

        /// <summary>
        /// A null type compares unequal to all three members, so a fund without a type is not
        /// tappable.
        /// </summary>
        private static bool MapAssetTypeToTappable(FundType? type) => type == FundType.Core || type == FundType.Model || type == FundType.Subfund;

        /// <summary>
        /// The same three types that MapAssetTypeToTappable accepts map to the investments detail
        /// screen, so every tappable row has a destination. Any other type, or null, gives null.
        /// </summary>
        public static NavigationDestinations? MapAssetToNavigationDestination(FundType? type) =>
            type switch
            {
                FundType.Core => NavigationDestinations.InvestmentsDetail,
                FundType.Subfund => NavigationDestinations.InvestmentsDetail,
                FundType.Model => NavigationDestinations.InvestmentsDetail,
                _ => null
            };
    }
}
