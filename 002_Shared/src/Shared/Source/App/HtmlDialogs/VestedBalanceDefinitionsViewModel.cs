/*
 * Supplies a dialog that shows HTML definitions for the vested balance. Its title, close button
 * texts and automation identifier are taken from resource classes. The logging, analytics,
 * repository and branding dependencies are passed to BaseHtmlDialogViewModel, which exposes the
 * analytics controller used here.
 */
using Shared.Source.Api.Veldania;
using Shared.Source.Analytics;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Resources.Localization;

namespace Shared.Source.App.HtmlDialogs
{
    public class VestedBalanceDefinitionsViewModel : BaseHtmlDialogViewModel, IHtmlDialogViewModel
    {
        protected override string Tag { get; } = typeof(VestedBalanceDefinitionsViewModel).Name;

        public string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        public string CloseButtonText => LocalizedStrings.Close;

        public string Title => LocalizedStrings.Vested_Balance_Toolbar_Title;
        public string HtmlData => HtmlStrings.Vested_Balance_Definitions_Html;
        public string AutomationIdentifier => AutomationIdentifiers.VestedBalanceDefinitions_Html_Screen;

        public VestedBalanceDefinitionsViewModel(ILogger logger, IAnalyticsController analyticsController, IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper) :
            base(logger, analyticsController, veldaniaRepository, brandingHelper)
        {
        }

        /// <summary>
        /// Sends the balance breakdown definitions screen event each time the view reports it was
        /// shown.
        /// </summary>
        public void ViewDidShow()
        {
            AnalyticsController.FireEvent(AnalyticsEvent.ScreenBalanceBreakdownDefinitions);
        }
    }
}
