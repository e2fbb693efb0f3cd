/*
 * Exposes a localized tab title and implements the view-model lifecycle with set-up, shown and
 * tear-down methods that do nothing.
 */
using Shared.Source.App.Base;

namespace Shared.Source.App.AssetAllocation
{
    public class FutureContributionsViewModel : IViewModel
    {
        /// <summary>
        /// Static, so callers can read the title without creating an instance.
        /// </summary>
        public static string TabTitle => Resources.Localization.LocalizedStrings.AssetAllocation_FutureContributions_Tab_Title;
        public void SetUp(ISetupData setupData = null)
        {
        }

        public void ViewDidShow()
        {
        }

        public void TearDown()
        {
        }
    }
}
