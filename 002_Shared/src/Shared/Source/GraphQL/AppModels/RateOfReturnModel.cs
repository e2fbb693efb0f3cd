/*
 * Extracts each plan's rate of return from a rate-of-return response, one Plan per response node,
 * keyed by the plan's IId.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.RateOfReturnResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class RateOfReturnModel
    {
        public List<Plan> Plans { get; private set; }

        public static RateOfReturnModel FromApiData(RateOfReturnResponse apiData)
        {
            var rateOfReturnModel = new RateOfReturnModel();
            // Every link down to Nodes must be present; there is no empty-list fallback here.
            rateOfReturnModel.Plans = apiData.Data.Plans.Nodes.Select(FromApiData).ToListOrEmpty();
            return rateOfReturnModel;
        }

        private static Plan FromApiData(Employee apiData)
        {
            return new Plan()
            {
                IId = apiData.IId,
                RateOfReturn = apiData.FinancialSummary.RateOfReturn
            };
        }

        public class Plan
        {
            public long IId { get; internal set; }
            public decimal RateOfReturn { get; internal set; }
        }
    }
}
