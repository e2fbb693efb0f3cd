/*
 * Builds per-plan card data from a retirement outlook response: whether a salary is set, plus the
 * projected monthly income and balance at retirement. Missing outlook parts give false or null
 * instead of throwing, so plans without a projection still appear in the list.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.RetirementOutlookCardDataResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class RetirementOutlookCardModel
    {
        public List<Plan> Plans { get; private set; }

        public static RetirementOutlookCardModel FromApiData(RetirementOutlookCardDataResponse apiData)
        {
            var retirementOutlookCardModel = new RetirementOutlookCardModel();
            retirementOutlookCardModel.Plans = apiData.Data.Plans.Nodes.Select(FromApiData).ToListOrEmpty();

            return retirementOutlookCardModel;
        }

        private static Plan FromApiData(Employee apiData)
        {
            return new Plan()
            {
                IId = apiData.IId,
                HasSalary = apiData.RetirementOutlook?.CalculatorInputs?.Salary != null,
                MonthlyIncome = apiData.RetirementOutlook?.Projections?.MonthlyIncome,
                BalanceAtRetirement = apiData.RetirementOutlook?.Projections?.BalanceAtRetirement
            };
        }

        public class Plan
        {
            public long IId { get; internal set; }
            public bool HasSalary { get; internal set; }
            public decimal? MonthlyIncome { get; internal set; }
            public decimal? BalanceAtRetirement { get; internal set; }
        }
    }
}
