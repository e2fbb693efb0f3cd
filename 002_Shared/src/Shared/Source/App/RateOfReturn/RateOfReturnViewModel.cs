/*
 * Supplies the title, close text, accessibility label, automation id and HTML body for the
 * rate-of-return explanation dialog, all read from resource strings. It also records a screen
 * analytics event when the dialog appears. Logging, analytics, repository and branding services
 * pass straight to the shared HTML dialog base.
 */
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.HtmlDialogs;
using Shared.Resources.Localization;
using Shared.Source.Platform;
using Shared.Source.Util;

namespace Shared.Source.App.RateOfReturn
{
    public class RateOfReturnViewModel : BaseHtmlDialogViewModel, IHtmlDialogViewModel
    {
        public string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        public string AutomationIdentifier => AutomationIdentifiers.RateOfReturn_Html_Screen;
        public string CloseButtonText => LocalizedStrings.Close;
        public string Title => LocalizedStrings.What_Is_Rate_Of_Return_Title;
        public string HtmlData => HtmlStrings.Rate_Of_Return_Html;
        protected override string Tag { get; } = typeof(RateOfReturnViewModel).Name;

        public RateOfReturnViewModel(ILogger logger, IAnalyticsController analyticsController,
            IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper) : base(logger, analyticsController, veldaniaRepository, brandingHelper)
        {
        }
        
        /// <summary>
        /// Call when the view becomes visible; each call fires the event again, so showing the
        /// dialog twice logs two screen views.
        /// </summary>
        public void ViewDidShow()
        {
            AnalyticsController.FireEvent(AnalyticsEvent.ScreenRateOfReturn);
        }
    }
}
