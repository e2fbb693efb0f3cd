/*
 * Builds the links row of the investment detail list. Button titles are picked from which URLs the
 * fund has and whether the plan takes the DalviTec path. Each title is paired with its press
 * callback only when the title exists, so a null title with a null action means no button.
 */
using System;
using static Shared.Source.GraphQL.AppModels.InvestmentsModel;
using Shared.Source.Util.Extensions;
using Shared.Resources.Localization;

namespace Shared.Source.App.Investments.Old
{
	public class InvestmentsDetailLinksViewModel : IInvestmentsDetailItemViewModel
	{
		public struct InvestmentsDetailLinksItemData
		{
			public string FactSheetButtonTitle { get; internal set; }

			public string ProspectusButtonTitle { get; internal set; }

			public Action OnFactSheetLinkPressed { get; internal set; }

			public Action OnProspectusLinkPressed { get; internal set; }
		}

		public InvestmentsDetailLinksItemData ItemData { get; }

		public InvestmentsDetailLinksViewModel(
			bool isDalviTec,
			IFund investment,
			Action onFactSheetLinkPressed,
			Action onProspectusLinkPressed
		)
		{
			var hasFactSheetUrl = !string.IsNullOrEmpty(investment.FactSheetUrl);
			var hasProspectusUrl = !string.IsNullOrEmpty(investment.ProspectusUrl);
			var hasInformationUrl = !string.IsNullOrEmpty(investment.InformationUrl);

			var factSheetLinkTitle = default(string);
			// On the DalviTec path the fact-sheet title depends on InformationUrl; otherwise it
			// depends on FactSheetUrl. For example, a non-DalviTec fund with only InformationUrl
			// gets no fact-sheet button.
			if (hasFactSheetUrl && !isDalviTec)
				factSheetLinkTitle = LocalizedStrings.Investments_Fact_Sheet_Link;
			if (hasInformationUrl && isDalviTec)
				factSheetLinkTitle = LocalizedStrings.Investments_DalviTec_Fact_Sheet_Link;
			Action factSheetLinkAction = factSheetLinkTitle != null ? onFactSheetLinkPressed : null;

			// DalviTec plans always get a prospectus title whatever ProspectusUrl holds, because
			// that press shows the plan's disclaimer HTML instead of opening a URL.
			var prospectusLinkTitle = isDalviTec
				? LocalizedStrings.Investments_DalviTec_Prospectus_Link
				: hasProspectusUrl
					? LocalizedStrings.Investments_Prospectus_Link
					: null;
			Action prospectusLinkAction = prospectusLinkTitle != null ? onProspectusLinkPressed : null;

			ItemData = new InvestmentsDetailLinksItemData
			{
				FactSheetButtonTitle = factSheetLinkTitle,
				ProspectusButtonTitle = prospectusLinkTitle,
				OnFactSheetLinkPressed = factSheetLinkAction,
				OnProspectusLinkPressed = prospectusLinkAction
			};
		}
	}
}
