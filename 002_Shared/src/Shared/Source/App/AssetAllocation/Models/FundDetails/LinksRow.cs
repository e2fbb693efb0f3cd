/*
 * Builds the fund-details links row: up to two link titles, each with a visibility flag and a
 * press callback. The main constructor derives everything from the DalviTec flag, the fund's
 * fact-sheet and prospectus URLs and an optional information URL; two helpers then set title, flag
 * and action together for each link. A press passes the stored DalviTec flag to whichever callback
 * was kept; a hidden link keeps no callback, so pressing it does nothing.
 */
using System;
using Shared.Resources.Localization;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class LinksRow : IFundDetailsListItem, IListDataSourceItem
    {
        private readonly bool _isDalviTec;
        public string Link1;
        public bool ShowFactSheet;
        public Action<bool> _onLink1PressedAction;

        public string Link2;
        public bool ShowProspectus;

        private Action<bool> _onLink2PressedAction;

        public ItemType Type => ItemType.LinksRow;

        public string Link1AccessibilityLabel => string.Format(AccessibilityStrings.Button, Link1);

        public void OnLink1Pressed() =>
            _onLink1PressedAction?.Invoke(_isDalviTec);

        public string Link2AccessibilityLabel => string.Format(AccessibilityStrings.Button, Link2);

        public void OnLink2Pressed() =>
            _onLink2PressedAction?.Invoke(_isDalviTec);

        /// <summary>
        /// The parameterless form leaves both links null, hidden and without actions.
        /// </summary>
        public LinksRow() { }
        public LinksRow(bool isDalviTec, FundDetailsModel.IPlanFund fund, Action<bool> onFactSheetLinkPressed,
            Action<bool> onProspectusLinkPressed, string informationUrl = null)
        {
            _isDalviTec = isDalviTec;

            // Only the presence of each URL matters here; the URLs themselves are not stored. fund
            // must not be null.
            var hasFactSheet = !string.IsNullOrEmpty(fund.FactSheetUrl);
            var hasProspectus = !string.IsNullOrEmpty(fund.ProspectusUrl);
            var hasInformation = !string.IsNullOrEmpty(informationUrl);
            PopulateFactSheetOrMutualLinkValues(isDalviTec, onFactSheetLinkPressed, hasFactSheet, hasInformation);
            PopulateProspectusLinkValues(isDalviTec, onProspectusLinkPressed, hasProspectus);
        }

        private void PopulateProspectusLinkValues(bool isDalviTec, Action<bool> onProspectusLinkPressed, bool hasProspectus)
        {
            // DalviTec always gets its prospectus title regardless of the prospectus URL;
            // otherwise a title appears only when the fund has a prospectus URL.
            Link2 = isDalviTec
                ? LocalizedStrings.Investments_DalviTec_Prospectus_Link
                : hasProspectus
                    ? LocalizedStrings.FundDetails_Prospectus
                    : null;
            // Visibility follows the chosen title, so a hidden link also drops its callback below.
            ShowProspectus = !string.IsNullOrEmpty(Link2);
            _onLink2PressedAction = ShowProspectus
                ? onProspectusLinkPressed
                : null;
        }

        private void PopulateFactSheetOrMutualLinkValues(bool isDalviTec, Action<bool> onFactSheetLinkPressed,
            bool hasFactSheet, bool hasInformation)
        {
            string titleToPopulate = null;
            // The two checks exclude each other through isDalviTec: non-DalviTec relies on the
            // fact-sheet URL, DalviTec on the information URL. Example: DalviTec with a fact-sheet
            // URL but no information URL leaves Link1 null and hidden.
            if (hasFactSheet && !isDalviTec)
                titleToPopulate = LocalizedStrings.FundDetails_FactSheet;
            if(hasInformation && isDalviTec)
                titleToPopulate = LocalizedStrings.Investments_DalviTec_Fact_Sheet_Link;
            Link1 = titleToPopulate;
            ShowFactSheet =
                !string.IsNullOrEmpty(titleToPopulate);
            _onLink1PressedAction = ShowFactSheet
                ? onFactSheetLinkPressed
                : null;
        }
    }
}
