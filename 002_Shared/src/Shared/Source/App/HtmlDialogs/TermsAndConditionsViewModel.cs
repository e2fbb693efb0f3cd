/*
 * Feeds the terms-and-conditions dialog. The title, HTML body, close-button labels and automation
 * id are resource strings, and dismissal and partner branding come from the base class.
 */
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Resources.Localization;

namespace Shared.Source.App.HtmlDialogs
{
	public class TermsAndConditionsViewModel : BaseHtmlDialogViewModel, IHtmlDialogViewModel
	{
		protected override string Tag { get; } = typeof(TermsAndConditionsViewModel).Name;

		public string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
		public string CloseButtonText => LocalizedStrings.Close;
		public string Title => LocalizedStrings.Terms_And_Conditions_Title;
		public string HtmlData => HtmlStrings.Terms_And_Conditions_Html;
		public string AutomationIdentifier => AutomationIdentifiers.TermsAndConditions_Html_Screen;

		public TermsAndConditionsViewModel(ILogger logger, IAnalyticsController analyticsController, IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper)
			: base(logger, analyticsController, veldaniaRepository, brandingHelper)
		{
		}

		public void ViewDidShow()
		{
			// This fires once per call with no guard, so each appearance the view reports becomes
			// a separate terms-and-conditions screen event.
			AnalyticsController.FireEvent(AnalyticsEvent.ScreenTermsAndConditions);
		}
	}
}
