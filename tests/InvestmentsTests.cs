/*
 * Drives the investments tab: each test logs in with the default user, picks the first plan and
 * opens the tab, then checks the text of the current screen. The tests cover the allocation ring
 * and a core fund's details with both performance tabs and its fact sheet, a model's makeup down
 * to one of its sub-funds, and a fund id that the server was changed to not know. xUnit builds a
 * new fixture for each test, so each one starts with its own storage and its own server.
 */
using Android.Views;
using Xunit;

namespace Tests
{
    public class InvestmentsTests : DeviceFixture
    {
        /// <summary>
        /// The plan picker needs a plan chosen before the navbar exists. If a step reports "cannot
        /// do", Do throws with the screen it was tried on, so a missing button fails here.
        /// </summary>
        private void OpenInvestments()
        {
            LogIn();
            Do("item planPickerRecyclerView 0", "tap baseNavbarInvestmentsButton");
        }

        [Fact]
        public void TheTabShowsTheMixAndACoreFundOpensItsDetailsWithBothPerformanceTabsAndLinks()
        {
            OpenInvestments();
            Assert.Contains("ring_chart_legend_name (AppCompatTextView): Stocks", Screen);
            Assert.Contains("ring_chart_legend_value (AppCompatTextView): 45.74%", Screen);
            // Row 4's balance is checked again on the details screen, which ties the list row to
            // the fund it opens.
            Assert.Contains("Fragment_CurrentInvestments_InvestmentsList[4] balance (AppCompatTextView): $29,899.22", Screen);

            Do("item Fragment_CurrentInvestments_InvestmentsList 4");
            Assert.Contains("toolbar (Toolbar): NWTSX", Screen);
            Assert.Contains("fund_details_balance_value (AppCompatTextView): $29,899.22", Screen);
            Assert.Contains("fundDetailValue (AppCompatTextView): $412.87", Screen);
            Assert.Contains("fundDetails_expenseRatioPercent (AppCompatTextView): 0.02%", Screen);
            Assert.Contains("fundDetails_benchmarkValue (AppCompatTextView): Benchmark S&P 500 TR USD", Screen);
            Assert.Contains("recycler[1] percent (AppCompatTextView): 5.81%", Screen);
            // Find returns a view, cast here so its children can be read; the last child must be
            // hidden.
            var performance = (ViewGroup) Phone.Find("recycler");
            Assert.Equal(ViewStates.Gone, performance.GetChildAt(performance.ChildCount - 1).Visibility); // the closing divider

            // The second tab keeps the row at recycler[1] but changes its title and percent.
            Do("tap Month end");
            Assert.Contains("recycler[1] title (AppCompatTextView): Past month", Screen);
            Assert.Contains("recycler[1] percent (AppCompatTextView): 2.13%", Screen);

            Do("tap fundFactSheetButton");
            Assert.Contains("sent outside the app: android.intent.action.VIEW https://funds.example.com/nwt-us01/fact-sheet.pdf", Screen);
        }

        [Fact]
        public void AModelShowsItsMixAndMakeupWhoseSubFundOpensItsDetails()
        {
            OpenInvestments();
            // Row 9 is a model, which opens the same details screen with its rebalance section.
            Do("item Fragment_CurrentInvestments_InvestmentsList 9");
            Assert.Contains("fund_details_fund_name (AppCompatTextView): Balanced Growth Model", Screen);
            Assert.Contains("fundRebalanceParamsLastTitle (AppCompatTextView): Last rebalance", Screen);

            // Taps the named child view inside item 1 of the details recycler, not the item
            // itself.
            Do("item fund_details_recycler 1 ringChart_see_investments_button");
            Assert.Contains("investmentsModelMakeup_modelPercentage (AppCompatTextView): 50%", Screen);
            Assert.Contains("investmentsModelMakeup_balance (AppCompatTextView): $10,460.23", Screen);

            Do("item model_makeup_list_recycler 6");
            Assert.Contains("fund_details_fund_name (AppCompatTextView): Intermediate-Term Bond Index Fund", Screen);
        }

        [Fact]
        public void AFundTheServerDoesNotKnowShowsTheDetailsError()
        {
            // Changes the first fund balance id under the first user's first plan;
            // RestartWithServerData starts a new server with that data and restarts the phone
            // against it, keeping its storage.
            RestartWithServerData(data => data["users"][0]["plans"][0]["currentInvestments"]["investmentsByTopCategory"][0]["investmentsBySubCategory"][0]["fundBalances"][0]["id"] = "NWT-XX99");

            OpenInvestments();
            Do("item Fragment_CurrentInvestments_InvestmentsList 4");
            Assert.Contains("account_allocation_error_text (AppCompatTextView): Your investments couldn't be loaded.", Screen);
            // An unknown id must end in the screen's own error text, not in a crash.
            Assert.DoesNotContain("crashed", Screen);
        }
    }
}
