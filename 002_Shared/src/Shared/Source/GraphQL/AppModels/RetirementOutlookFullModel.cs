/*
 * Copies the full set of retirement calculator inputs and projections for each plan in a full-data
 * response into a flat Plan. Unlike the card model, there is no null handling here. Every employee
 * must carry RetirementOutlook with both CalculatorInputs and Projections, and a missing part
 * throws while the list is being built.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.RetirementOutlookFullDataResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
	public class RetirementOutlookFullModel
	{
		public List<Plan> Plans { get; private set; }

		public static RetirementOutlookFullModel FromApiData(RetirementOutlookFullDataResponse apiData)
		{
			return new RetirementOutlookFullModel
			{
				Plans = apiData.Data.Plans.Nodes.Select(FromApiData).ToListOrEmpty()
			};
		}

		private static Plan FromApiData(Employee apiData)
		{
			return new Plan
			{
				IId = apiData.IId,
				CurrentAge = (int) apiData.RetirementOutlook.CalculatorInputs.CurrentAge,
				IncludeSocialSecurity = apiData.RetirementOutlook.CalculatorInputs.IncludeSocialSecurity,
				IsMarried = apiData.RetirementOutlook.CalculatorInputs.IsMarried,
				LifeExpectancy = (int) apiData.RetirementOutlook.CalculatorInputs.LifeExpectancy,
				OutsideAssets = apiData.RetirementOutlook.CalculatorInputs.OutsideAssets,
				PostRetirementInflationRate = apiData.RetirementOutlook.CalculatorInputs.PostRetirementInflationRate,
				PostRetirementRateOfReturn = apiData.RetirementOutlook.CalculatorInputs.PostRetirementRateOfReturn,
				PreRetirementInflationRate = apiData.RetirementOutlook.CalculatorInputs.PreRetirementInflationRate,
				PreRetirementRateOfReturn = apiData.RetirementOutlook.CalculatorInputs.PreRetirementRateOfReturn,
				RetirementAge = apiData.RetirementOutlook.CalculatorInputs.RetirementAge,
				Salary = apiData.RetirementOutlook.CalculatorInputs.Salary,
				MonthlyIncome = apiData.RetirementOutlook.Projections.MonthlyIncome,
				BalanceAtRetirement = apiData.RetirementOutlook.Projections.BalanceAtRetirement,
				SavingsRateUsed = apiData.RetirementOutlook.Projections.SavingsRateUsed
			};
		}

		/// <summary>
		/// Rates and amounts are kept as the response supplies them; nothing here converts between
		/// percentages and fractions.
		/// </summary>
		public class Plan
		{
			public long IId { get; internal set; }
			public int CurrentAge { get; internal set; }
			public bool IncludeSocialSecurity { get; internal set; }
			public bool IsMarried { get; internal set; }
			public int LifeExpectancy { get; internal set; }
			public decimal OutsideAssets { get; internal set; }
			public decimal PostRetirementInflationRate { get; internal set; }
			public decimal PostRetirementRateOfReturn { get; internal set; }
			public decimal PreRetirementInflationRate { get; internal set; }
			public decimal PreRetirementRateOfReturn { get; internal set; }
			/// <summary>
			/// RetirementAge stays decimal while CurrentAge and LifeExpectancy are int, so
			/// comparing ages across them needs a conversion.
			/// </summary>
			public decimal RetirementAge { get; internal set; }
			public decimal Salary { get; internal set; }
			public decimal MonthlyIncome { get; internal set; }
			public decimal BalanceAtRetirement { get; internal set; }
			public decimal SavingsRateUsed { get; internal set; }
		}
	}
}
