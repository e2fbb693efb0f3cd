/*
 * Feeds a fixed financial-literacy dialog. Its title, close-button text, accessibility label,
 * automation id and HTML body all come from resource strings, so the content never depends on
 * account data. ViewDidShow is the only added behaviour and sends the screen analytics event;
 * dismissal and partner branding come from the base class.
 */
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Resources.Localization;

namespace Shared.Source.App.HtmlDialogs
{
	public class FinancialLiteracyViewModel : BaseHtmlDialogViewModel, IHtmlDialogViewModel
	{
		protected override string Tag { get; } = typeof(FinancialLiteracyViewModel).Name;

		public string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
		public string CloseButtonText => LocalizedStrings.Close;
		public string Title => LocalizedStrings.Financial_Literacy_Title;
		public string HtmlData => HtmlStrings.Financial_Literacy_Html;
		public string AutomationIdentifier => AutomationIdentifiers.FinancialLiteracy_Html_Screen;

		public FinancialLiteracyViewModel(ILogger logger, IAnalyticsController analyticsController, IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper)
			: base(logger, analyticsController, veldaniaRepository, brandingHelper)
		{
		}

		public void ViewDidShow()
		{
			AnalyticsController.FireEvent(AnalyticsEvent.ScreenFinancialLiteracy);
		}
	}
}
