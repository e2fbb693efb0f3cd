/*
 * Feeds a fund disclaimer dialog whose HTML body is handed in by the caller rather than read from
 * resources, while the title and button labels are resource strings. No screen analytics event is
 * sent when it shows.
 */
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Resources.Localization;

namespace Shared.Source.App.HtmlDialogs
{
	public class FundDisclaimerViewModel : BaseHtmlDialogViewModel, IHtmlDialogViewModel
	{
		protected override string Tag { get; } = typeof(FundDisclaimerViewModel).Name;

		public string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
		public string CloseButtonText => LocalizedStrings.Close;
		public string Title => LocalizedStrings.Investments_DalviTec_Prospectus_Link;
		public string HtmlData { get; private set; }
		public string AutomationIdentifier => AutomationIdentifiers.FundDisclaimer_Html_Screen;

		public FundDisclaimerViewModel(ILogger logger, IAnalyticsController analyticsController, IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper)
			: base(logger, analyticsController, veldaniaRepository, brandingHelper)
		{
		}

		/// <summary>
		/// HtmlData stays null until this runs, so call it before the view reads the body.
		/// </summary>
		public void SetHtml(string html)
		{
			HtmlData = html;
		}

		public void ViewDidShow()
		{
		}
	}
}
