/*
 * Picks one plan's retirement projection out of a calculation response by IId and exposes its
 * monthly income and balance at retirement.
 */
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.RetirementOutlookCalculationDataResponse;

namespace Shared.Source.GraphQL.AppModels
{
    public class RetirementOutlookCalculationModel
    {
        public decimal? MonthlyIncome { get; internal set; }
        public decimal? BalanceAtRetirement { get; internal set; }

        public static RetirementOutlookCalculationModel FromApiData(long iId, RetirementOutlookCalculationDataResponse apiData)
        {
            // The first match wins: with nodes of IId 7 and 42 and an iId of 42, the second node
            // is used. If no node matches, the method returns null rather than a model.
            var employee = apiData.Data.Plans.Nodes.FirstOrDefault(it => it.IId == iId);

            if (employee == null) return null;

            return new RetirementOutlookCalculationModel
            {
                MonthlyIncome = employee.RetirementOutlook?.Projections?.MonthlyIncome,
                BalanceAtRetirement = employee.RetirementOutlook?.Projections?.BalanceAtRetirement
            };
        }
    }
}
