/*
 * Maps the fund-details API enums for top-level asset category and sub-category to localized
 * display text and to the chart color used by the asset list view. These are overloads of the same
 * mappings that MapMethods defines over AssetAllocationsModel's enums, and the compiler picks
 * between them by the enum type passed in. Each mapping is a self-contained switch with no shared
 * state, so calls can happen in any order. Unrecognized top categories are treated as Other for
 * both text and color. Unrecognized sub-categories fall back to the enum member's own name.
 */
using System.Collections.Generic;
using Shared.Source.App.AssetAllocation.List;
using static Shared.Source.GraphQL.AppModels.AssetAllocationsModel;
using FundDetailsModel = Shared.Source.GraphQL.AppModels.FundDetailsModel;
using AssetTopCategory = Shared.Source.App.AssetAllocation.List.AssetTopCategory;

namespace Shared.Source.App.AssetAllocation
{
    public static partial class MapMethods
    {
        /// <summary>
        /// Extension method, so a fund-details top category can be written as
        /// category.MapApiDataToTopCategoryLongName(). Each of the five named members maps to its
        /// own long localized string. The discard arm sends any other value, such as an integer
        /// cast to the enum outside its members, to the Other text, so every input yields one of
        /// the five long strings.
        /// </summary>
        public static string MapApiDataToTopCategoryLongName(this FundDetailsModel.AssetTopCategory category) =>
            category switch
            {
                FundDetailsModel.AssetTopCategory.Balanced => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Long_Balanced,
                FundDetailsModel.AssetTopCategory.Bond => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Long_Bond,
                FundDetailsModel.AssetTopCategory.CapitalPreservation => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Long_CapPres,
                FundDetailsModel.AssetTopCategory.Other => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Long_Other,
                FundDetailsModel.AssetTopCategory.Stock => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Long_Stock,
                _ => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Long_Other,
            };


        /// <summary>
        /// Same shape as the long-name mapping but returns the short localized labels. Unlike the
        /// other mappings in this file it is not declared as an extension, so the category must be
        /// passed as an argument. For example, Bond gives the short Bond string and an undefined
        /// value gives the short Other string.
        /// </summary>
        public static string MapApiDataToTopCategoryShortName(FundDetailsModel.AssetTopCategory category) =>
            category switch
            {
                FundDetailsModel.AssetTopCategory.Balanced => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Short_Balanced,
                FundDetailsModel.AssetTopCategory.Bond => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Short_Bond,
                FundDetailsModel.AssetTopCategory.CapitalPreservation => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Short_CapPres,
                FundDetailsModel.AssetTopCategory.Other => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Short_Other,
                FundDetailsModel.AssetTopCategory.Stock => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Short_Stock,
                _ => Resources.Localization.LocalizedStrings.AssetAllocation_TopCategory_Short_Other,
            };


        /// <summary>
        /// Extension over the fund-details sub-category enum that picks one localized label per
        /// member with a statement switch. Each case assigns and breaks, and the single return at
        /// the end hands back whatever was assigned. For example, Stablevalue yields the
        /// StableValue resource string.
        /// </summary>
        public static string MapApiDataToSubCategoryName(this FundDetailsModel.SubAssetCategory subFundSubAssetCategory)
        {
            string localizedSubCategory;
            switch (subFundSubAssetCategory)
            {
                case FundDetailsModel.SubAssetCategory.Annuity:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_Annuity;
                    break;
                case FundDetailsModel.SubAssetCategory.Brokerageaccount:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_BrokerageAccount;
                    break;
                case FundDetailsModel.SubAssetCategory.Companystock:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_CompanyStock;
                    break;
                case FundDetailsModel.SubAssetCategory.Globalstock:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_GlobalStock;
                    break;
                case FundDetailsModel.SubAssetCategory.Highyieldbond:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_HighYieldBond;
                    break;
                case FundDetailsModel.SubAssetCategory.Inflationprotectedbond:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_InflationProtectedBond;
                    break;
                case FundDetailsModel.SubAssetCategory.Insurance:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_Insurance;
                    break;
                case FundDetailsModel.SubAssetCategory.Internationalbond:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_InternationalBond;
                    break;
                case FundDetailsModel.SubAssetCategory.Internationalstock:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_InternationalStock;
                    break;
                case FundDetailsModel.SubAssetCategory.Moneymarket:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_MoneyMarket;
                    break;
                case FundDetailsModel.SubAssetCategory.Nontraditionalequity:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_NontraditionalEquity;
                    break;
                case FundDetailsModel.SubAssetCategory.Other:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_Other;
                    break;
                case FundDetailsModel.SubAssetCategory.Regionalstock:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_RegionalStock;
                    break;
                case FundDetailsModel.SubAssetCategory.Sectorstock:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_SectorStock;
                    break;
                case FundDetailsModel.SubAssetCategory.Stablevalue:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_StableValue;
                    break;
                case FundDetailsModel.SubAssetCategory.Targetdate:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_TargetDate;
                    break;
                case FundDetailsModel.SubAssetCategory.Targetrisk:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_TargetRisk;
                    break;
                case FundDetailsModel.SubAssetCategory.Unclassified:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_Unclassified;
                    break;
                case FundDetailsModel.SubAssetCategory.Usbond:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_USBond;
                    break;
                case FundDetailsModel.SubAssetCategory.Usstock:
                    localizedSubCategory = Resources.Localization.LocalizedStrings.AssetAllocation_SubCategory_USStock;
                    break;

                // A value with no case above is not mapped to Other. It is shown as its raw enum
                // member name from ToString, which is not localized, so new or unexpected members
                // still produce visible text.
                default:
                    localizedSubCategory = subFundSubAssetCategory.ToString();
                    break;
            }
            return localizedSubCategory;
        }

        /// <summary>
        /// Chooses the chart color for a fund-details top category. The returned type is the list
        /// view's AssetTopCategory.Color, reached through the alias at the top of this file, not a
        /// type from the API model.
        /// </summary>
        public static AssetTopCategory.Color MapApiDataToTopCategoryColor(this FundDetailsModel.AssetTopCategory category)
        {
            switch (category)
            {
                case FundDetailsModel.AssetTopCategory.Balanced:
                    return AssetTopCategory.Color.Sky;
                case FundDetailsModel.AssetTopCategory.Bond:
                    return AssetTopCategory.Color.Iris;
                case FundDetailsModel.AssetTopCategory.CapitalPreservation:
                    return AssetTopCategory.Color.Coral;
                case FundDetailsModel.AssetTopCategory.Stock:
                    return AssetTopCategory.Color.Noble;
                case FundDetailsModel.AssetTopCategory.Other:
                    return AssetTopCategory.Color.Berry;
                // Unknown values share Other's Berry color, matching how the name mappings above
                // treat them as Other.
                default:
                    return AssetTopCategory.Color.Berry;
            }
        }
    }
}
