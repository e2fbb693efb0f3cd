/*
 * Builds the name-and-description row at the top of the investment detail list from one fund,
 * computing both strings once in the constructor.
 */
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using static Shared.Source.GraphQL.AppModels.InvestmentsModel;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using Shared.Resources.Localization;

namespace Shared.Source.App.Investments.Old
{
	public class InvestmentsDetailDescriptionViewModel : IInvestmentsDetailItemViewModel
	{
		public struct InvestmentsDetailDescriptionItemData
		{
			public string InvestmentName { get; internal set; }

			public string InvestmentDescription { get; internal set; }
		}

		public InvestmentsDetailDescriptionItemData ItemData { get; }

		public InvestmentsDetailDescriptionViewModel(IFund investment)
		{
			// Model funds always show the shared model-fund text, even when they carry their own
			// description. Other funds show their description, or the unavailable text when it is
			// null or empty.
			var description = investment.Type == FundType.Model
				? LocalizedStrings.Investments_Model_Fund_Description
				: string.IsNullOrEmpty(investment.Description)
					? LocalizedStrings.Investments_Description_Unavailable
					: investment.Description;

			ItemData = new InvestmentsDetailDescriptionItemData
			{
				InvestmentName = investment.Name,
				InvestmentDescription = description
			};
		}
	}
}
