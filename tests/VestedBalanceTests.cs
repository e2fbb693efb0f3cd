/*
 * Tests the screen opened by tapping the dashboard balance: the vested balance by money type, the
 * older investments list when a debug menu flag is changed, and the error when the server data
 * lacks the vested balances. The fixture resets the flags for each test, so the change made in the
 * second test lasts only for that test.
 */
using Xunit;

namespace Tests
{
    public class VestedBalanceTests : DeviceFixture
    {
        [Fact]
        public void TheBalanceOpensTheVestedBalanceByMoneyType()
        {
            LogIn();
            Do("item planPickerRecyclerView 0", "tap dash_collapsing_toolbar");
            Assert.Contains("balanceList[3] left_amount_subtitle (AppCompatTextView): Employer Match", Screen);
            Assert.Contains("balanceList[3] right_amount (AppCompatTextView): $12,574.04", Screen);
            Assert.Contains("balanceList[3] right_amount_subtitle (AppCompatTextView): Partially vested", Screen);
            Assert.Contains("balanceList[5] right_amount (AppCompatTextView): $80,207.17", Screen);
            // The total after repayment is $3,150.00 below row 5's amount.
            Assert.Contains("totalAfterRepaymentAmount (AppCompatTextView): $77,057.17", Screen);
        }

        [Fact]
        public void WithoutTheNewVestedScreenTheBalanceOpensTheOlderListWhoseFundShowsItsDetailAndDisclaimer()
        {
            // Before login, the logo opens a list whose item 2 is tapped, which leads this test to
            // the older list.
            Do("tap logo", "item list 2", "tap closeButton");
            LogIn();
            // The older list is reached through the second plan.
            Do("item planPickerRecyclerView 1", "tap dash_collapsing_toolbar");
            Assert.Contains("== InvestmentsListActivityOld ==", Screen);
            Assert.Contains("investment_title (AppCompatTextView): Your investments", Screen);
            Assert.Contains("investments_list[0] investments_fund_list_name (TextView): Target Retirement 2045 Fund", Screen);

            Do("item investments_list 0");
            Assert.Contains("investments_detail_balance (AppCompatTextView): $15,703.86", Screen);

            // Taps the fact sheet view inside item 1; the link leaves the app, and back returns to
            // the details.
            Do("item investments_detail_recyclerview 1 investments_fact_sheet");
            Assert.Contains("android.intent.action.VIEW https://funds.example.com/ch-td45 --", Screen);
            Do("back");

            // The prospectus opens inside the app as an HTML dialog.
            Do("item investments_detail_recyclerview 1 investments_prospectus");
            Assert.Contains("html_dialog_webview (WebView): Mutual fund shares are offered by prospectus only.", Screen);
        }

        [Fact]
        public void VestedDataThatFailsToLoadShowsTheScreensError()
        {
            // Deletes the vested balances from the first plan's financial summary, so loading
            // fails on that screen.
            RestartWithServerData(data => data["users"][0]["plans"][0]["financialSummary"].AsObject().Remove("vestedBalanceByMoneyTypes"));

            LogIn();
            Do("item planPickerRecyclerView 0", "tap dash_collapsing_toolbar");
            Assert.Contains("errorMessage (AppCompatTextView): Your vested balance couldn't be loaded.", Screen);
            Assert.DoesNotContain("crashed", Screen);
        }
    }
}
