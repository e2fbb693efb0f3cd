using Xunit;

namespace Tests
{
    public class NavigationTests : DeviceFixture
    {
        [Fact]
        public void TheTabsAndTheFundListReachTheirScreensAndBackReturns()
        {
            LogIn();
            Do("item planPickerRecyclerView 0", "tap baseNavbarInvestmentsButton");
            Assert.Contains("Fragment_AssetAllocation_Toolbar (Toolbar): ASSET ALLOCATION", Screen);

            Do("item Fragment_CurrentInvestments_InvestmentsList 4");
            Assert.Contains("== FundDetailsActivity ==", Screen);
            Assert.Contains("fund_details_fund_name (AppCompatTextView): S&P 500 Index Fund", Screen);

            Do("back");
            Assert.Contains("== BaseNavBarActivity ==", Screen);
            Assert.Contains("ASSET ALLOCATION", Screen);

            Do("tap baseNavbarPlanningButton");
            Assert.Contains("toolBarTitle (AppCompatTextView): Retirement outlook", Screen);
            Assert.Contains("retirementOutlookCalculatorSalaryValue (AppCompatEditText): 78,000", Screen);
            Assert.DoesNotContain("crashed", Screen);
        }

        [Fact]
        public void AnHtmlDialogShowsItsViewModelsTextAndClosesFromItsToolbar()
        {
            LogIn();
            Do("item planPickerRecyclerView 0", "item dashboard_card_list 2 dashboard_cell_card_container");
            Assert.Contains("== RateOfReturnDetailActivity ==", Screen);
            Assert.Contains("toolbar (Toolbar): Rate of return", Screen);
            Assert.Contains("html_dialog_webview (WebView): Your rate of return", Screen);

            Do("tap toolbar");
            Assert.Contains("dash_collapsing_toolbar (CollapsingToolbarLayout): $95,257.93", Screen);
        }
    }
}
