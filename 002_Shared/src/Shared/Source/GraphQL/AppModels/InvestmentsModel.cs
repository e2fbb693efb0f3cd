/*
 * Converts an investments GraphQL response into app-side plans, each holding a list of funds. The
 * public FromApiData walks the response plans, and the Employee overload builds each Plan. The
 * fund overload picks Fund or ModelFund by the response type, and the sub-fund overload copies
 * name and percent for model funds. All properties have internal setters, so only code in this
 * assembly fills them. Consumers read funds through IFund.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.InvestmentsResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class InvestmentsModel
    {
        public List<Plan> Plans { get; private set; }

        /// <summary>
        /// A null apiData, Data or Plans short-circuits the whole ?. chain, including Select and
        /// ToListOrEmpty. The ?? then supplies a new empty list instead of leaving Plans null.
        /// </summary>
        public static InvestmentsModel FromApiData(InvestmentsResponse apiData)
        {
            return new InvestmentsModel
            {
                Plans = apiData?.Data?.Plans?.Nodes.Select(FromApiData).ToListOrEmpty() ?? new List<Plan>()
            };
        }

        /// <summary>
        /// Unlike the outer method, there are no null checks here: each Employee must carry
        /// Investments with Nodes.
        /// </summary>
        private static Plan FromApiData(Employee apiData)
        {
            return new Plan()
            {
                IId = apiData.IId,
                Funds = apiData.Investments.Nodes.Select(FromApiData).ToListOrEmpty()
            };
        }

        /// <summary>
        /// Maps one response fund by its Type. Core and Default both become a Fund tagged
        /// FundType.Core, so this mapping never produces Default. Model becomes a ModelFund with
        /// its sub-funds converted. Any other value throws ArgumentOutOfRangeException, which
        /// aborts the whole conversion.
        /// </summary>
        private static IFund FromApiData(Shared.Source.GraphQL.ResponseModels.InvestmentsResponse.IFund apiData)
        {
            switch (apiData.Type)
            {
                case Shared.Source.GraphQL.ResponseModels.InvestmentsResponse.FundType.Core:
                case Shared.Source.GraphQL.ResponseModels.InvestmentsResponse.FundType.Default:
                    return new Fund()
                    {
                        Balance = apiData.Balance,
                        Description = apiData.Description,
                        Id = apiData.Id,
                        Name = apiData.Name,
                        Type = FundType.Core,
                        FactSheetUrl = apiData.FactSheetUrl,
                        ProspectusUrl = apiData.ProspectusUrl,
                        InformationUrl = apiData.FundInformationUrl
                    };
                case Shared.Source.GraphQL.ResponseModels.InvestmentsResponse.FundType.Model:
                    return new ModelFund()
                    {
                        Balance = apiData.Balance,
                        Description = apiData.Description,
                        Id = apiData.Id,
                        Name = apiData.Name,
                        Type = FundType.Model,
                        FactSheetUrl = apiData.FactSheetUrl,
                        ProspectusUrl = apiData.ProspectusUrl,
                        InformationUrl = apiData.FundInformationUrl,
                        SubFunds = apiData.SubFunds.Select(FromApiData).ToListOrEmpty()
                    };
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Copies only name and percent; sub-funds carry no balance or id of their own.
        /// </summary>
        private static ModelSubFund FromApiData(Shared.Source.GraphQL.ResponseModels.InvestmentsResponse.ModelSubFund apiData)
        {
            return new ModelSubFund
            {
                Name = apiData.Name,
                Percent = apiData.Percent
            };
        }

        /// <summary>
        /// IId identifies the plan; other models in this namespace, such as
        /// RetirementOutlookCalculationModel, look plans up by it.
        /// </summary>
        public class Plan
        {
            public long IId { get; internal set; }
            public List<IFund> Funds { get; internal set; }
        }

        /// <summary>
        /// Fund and ModelFund repeat the same properties instead of inheriting, and share only
        /// IFund. Code that needs SubFunds must test for ModelFund.
        /// </summary>
        public class Fund : IFund
        {
            public decimal Balance { get; internal set; }
            public string Description { get; internal set; }
            public string Id { get; internal set; }
            public string Name { get; internal set; }
            public FundType Type { get; internal set; }
            public string FactSheetUrl { get; internal set; }
            public string ProspectusUrl { get; internal set; }
            public string InformationUrl { get; internal set; }
        }

        public class ModelFund : IFund
        {
            public decimal Balance { get; internal set; }
            public string Description { get; internal set; }
            public string Id { get; internal set; }
            public string Name { get; internal set; }
            public FundType Type { get; internal set; }
            public string FactSheetUrl { get; internal set; }
            public string ProspectusUrl { get; internal set; }
            public string InformationUrl { get; internal set; }
            public List<ModelSubFund> SubFunds { get; internal set; }
        }

        public class ModelSubFund
        {
            public string Name { get; internal set; }
            public decimal Percent { get; internal set; }
        }

        public interface IFund
        {
            decimal Balance { get; }
            string Description { get; }
            string Id { get; }
            string Name { get; }
            FundType Type { get; }
            string FactSheetUrl { get; }
            string ProspectusUrl { get; }
            string InformationUrl { get; }
        }

        /// <summary>
        /// The mapping above sets only Core and Model, although Default and Subfund are also
        /// members.
        /// </summary>
        public enum FundType
        {
            Core,
            Default,
            Model,
            Subfund
        }
    }
}
