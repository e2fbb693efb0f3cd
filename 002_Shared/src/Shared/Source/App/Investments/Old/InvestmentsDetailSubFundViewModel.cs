/*
 * Turns one sub-fund of a model fund into a list row holding its name and its percentage as
 * display text.
 */
using static Shared.Source.GraphQL.AppModels.InvestmentsModel;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.Investments.Old
{
	public class InvestmentsDetailSubFundViewModel : IInvestmentsDetailItemViewModel
	{
		public struct SubFundItemData
		{
			public string Name { get; internal set; }

			public string Percent { get; internal set; }
		}

		public SubFundItemData ItemData { get; }

		public InvestmentsDetailSubFundViewModel(ModelSubFund modelSubFund)
		{
			ItemData = new SubFundItemData
			{
				Name = modelSubFund.Name,
				Percent = modelSubFund.Percent.ToPercentValueString()
			};
		}
	}
}
