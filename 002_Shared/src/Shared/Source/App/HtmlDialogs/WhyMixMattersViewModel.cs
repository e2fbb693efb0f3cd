/*
 * Supplies a dialog showing HTML content on why an asset mix matters. Its title, close button
 * texts and automation identifier are drawn from resource classes, and its dependencies go
 * straight to BaseHtmlDialogViewModel.
 */
using Shared.Source.Api.Veldania;
using Shared.Source.Analytics;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Resources.Localization;

namespace Shared.Source.App.HtmlDialogs
{
    public class WhyMixMattersViewModel : BaseHtmlDialogViewModel, IHtmlDialogViewModel
    {
        protected override string Tag { get; } = typeof(WhyMixMattersViewModel).Name;

        public string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        public string CloseButtonText => LocalizedStrings.Close;

        public string Title => LocalizedStrings.AssetAllocation_WhyMixMatters_Title;
        public string HtmlData => HtmlStrings.AssetAllocation_WhyMixMatters_Html;
        public string AutomationIdentifier => AutomationIdentifiers.WhyMixMatters_Html_Screen;

        public WhyMixMattersViewModel(ILogger logger, IAnalyticsController analyticsController, IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper) :
            base(logger, analyticsController, veldaniaRepository, brandingHelper)
        {
        }

        /// <summary>
        /// Left empty, so unlike the vested balance dialog, showing this screen sends no analytics
        /// event.
        /// </summary>
        public void ViewDidShow()
        {
        }
    }
}
