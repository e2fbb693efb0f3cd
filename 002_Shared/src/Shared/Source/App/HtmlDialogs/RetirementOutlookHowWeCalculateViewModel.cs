/*
 * Feeds the retirement outlook "how we calculate" dialog. Every visible string, the automation id
 * and the HTML body come from static resources, so all values are fixed once the object exists.
 * ViewDidShow is empty, so unlike some sibling dialogs it reports no screen analytics event;
 * dismissal and branding come from the base class.
 */
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Resources.Localization;

namespace Shared.Source.App.HtmlDialogs
{
	public class RetirementOutlookHowWeCalculateViewModel : BaseHtmlDialogViewModel, IHtmlDialogViewModel
	{
		protected override string Tag { get; } = typeof(RetirementOutlookHowWeCalculateViewModel).Name;

		public string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
		public string CloseButtonText => LocalizedStrings.Close;
		public string Title => LocalizedStrings.Retirement_Outlook_Title;
		public string HtmlData => HtmlStrings.Retirement_Outlook_How_We_Calculate_Html;
		public string AutomationIdentifier => AutomationIdentifiers.OutlookHowWeCalculate_Html_Screen;

		public RetirementOutlookHowWeCalculateViewModel(ILogger logger, IAnalyticsController analyticsController, IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper)
			: base(logger, analyticsController, veldaniaRepository, brandingHelper)
		{
		}

		public void ViewDidShow()
		{
		}
	}
}
