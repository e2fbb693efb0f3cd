/*
 * Converts the asset allocations response into a tree of plans, top categories, sub categories and
 * funds, where funds can nest sub funds to any depth. The public FromApiData is the entry point.
 * Each private overload maps one level and calls the next through Select. A missing list at any
 * level becomes an empty list, so consumers can iterate without null checks. Enum values that fail
 * to map stay null, except sub categories, which fall back to Unclassified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.AssetAllocationsResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class AssetAllocationsModel
    {
        public List<Plan> Plans { get; private set; }

        /// <summary>
        /// A null response, data, plans or node list yields a model whose Plans is an empty list
        /// rather than null.
        /// </summary>
        public static AssetAllocationsModel FromApiData(AssetAllocationsResponse apiData)
        {
            return new AssetAllocationsModel
            {
                Plans = apiData?.Data?.Plans?.Nodes?.Select(FromApiData).ToListOrEmpty() ?? new List<Plan>()
            };
        }

        /// <summary>
        /// Expects a non-null node, since apiData.IId is read without a check. If
        /// CurrentInvestments or its top-category list is missing, the plan gets an empty list.
        /// </summary>
        private static Plan FromApiData(Employee apiData)
        {
            return new Plan
            {
                IId = apiData.IId,
                CurrentInvestments = apiData.CurrentInvestments?.InvestmentsByTopCategory?.Select(FromApiData).ToListOrEmpty()
                                     ?? new List<TopCategory>()
            };
        }

        /// <summary>
        /// Category is null when MapEnum cannot map the response value. Balance takes
        /// BalancePercentage, so it holds a percentage rather than an amount.
        /// </summary>
        private static TopCategory FromApiData(TopCategoryBalance apiData)
        {
            return new TopCategory
            {
                Category = apiData.TopCategory.MapEnum<AssetTopCategory>(),
                Balance = apiData.BalancePercentage,
                SubCategories = apiData.InvestmentsBySubCategory?.Select(it => new SubCategory
                {
                    Category = it.SubCategory.MapEnum<SubAssetCategory>() ?? SubAssetCategory.Unclassified,
                    Funds = it.FundBalances?.Select(FromApiData).ToListOrEmpty() ?? new List<Fund>()
                }).ToListOrEmpty() ?? new List<SubCategory>()
            };
        }

        /// <summary>
        /// Maps one fund and, through this same overload, each of its sub funds recursively; Type
        /// is null whenever MapEnum returns null.
        /// </summary>
        private static Fund FromApiData(FundBalance apiData)
        {
            return new Fund
            {
                Id = apiData.Id,
                Name = apiData.Name,
                Balance = apiData.Balance,
                Shares = apiData.Shares,
                Percentage = apiData.Percentage,
                PriceDate = apiData.PriceDate,
                Type = apiData.Type.MapEnum<FundType>(),
                SubFunds = apiData.SubFundBalances?.Select(FromApiData).ToListOrEmpty() ?? new List<Fund>()
            };
        }

        public class Plan
        {
            public long IId { get; internal set; }
            /// <summary>
            /// Defaults to an empty list, so a Plan built outside FromApiData still has a non-null
            /// list.
            /// </summary>
            public List<TopCategory> CurrentInvestments { get; internal set; } = new List<TopCategory>();
        }

        public class TopCategory
        {
            public AssetTopCategory? Category { get; internal set; }
            public decimal Balance { get; internal set; }
            /// <summary>
            /// Unlike Plan.CurrentInvestments, this list has no initialiser; only FromApiData
            /// guarantees it is non-null.
            /// </summary>
            public List<SubCategory> SubCategories { get; internal set; }
        }

        public class SubCategory
        {
            public SubAssetCategory Category { get; internal set; }
            public List<Fund> Funds { get; internal set; }
        }

        public class Fund
        {
            public string Id { get; internal set; }
            public string Name { get; internal set; }
            public decimal? Balance { get; internal set; }
            public decimal? Shares { get; internal set; }
            public decimal? Percentage { get; internal set; }
            public DateTime? PriceDate { get; internal set; }
            public FundType? Type { get; internal set; }
            public List<Fund> SubFunds { get; internal set; }
        }

        public enum AssetTopCategory
        {
            Balanced,
            Bond,
            Capitalpreservation,
            Other,
            Stock
        }

        public enum SubAssetCategory
        {
            Annuity,
            Brokerageaccount,
            Companystock,
            Globalstock,
            Highyieldbond,
            Inflationprotectedbond,
            Insurance,
            Internationalbond,
            Internationalstock,
            Moneymarket,
            Nontraditionalequity,
            Other,
            Regionalstock,
            Sectorstock,
            Stablevalue,
            Targetdate,
            Targetrisk,
            /// <summary>
            /// Also the value a sub category gets when MapEnum cannot map it.
            /// </summary>
            Unclassified,
            Usbond,
            Usstock
        }

        public enum FundType
        {
            Core,
            Default,
            Model,
            Subfund
        }
    }
}
