/*
 * Tests the savings rate editor, opened from the first dashboard card: changes on two tabs
 * reviewed and submitted, a cut that shows its consequences, a rate the server refuses, and a
 * read-only plan. The dashboard is read after each flow, and after a restart, to see what the
 * server kept.
 */
using Xunit;

namespace Tests
{
    public class SavingsRateTests : DeviceFixture
    {
        /// <summary>
        /// Taps the rate1 view inside the first dashboard card of the chosen plan.
        /// </summary>
        private void OpenTheEditor(int plan = 0)
        {
            LogIn();
            Do($"item planPickerRecyclerView {plan}", "item dashboard_card_list 0 rate1");
        }

        [Fact]
        public void ChangesOnTwoTabsAreReviewedSubmittedAndReadBackOnTheDashboard()
        {
            OpenTheEditor();
            Assert.Contains("(TabView): Roth", Screen);
            Assert.Contains("savings_rate_edit_text (AppCompatEditText): 6", Screen);

            // Both tabs use the same field id, so after tapping Roth the field shows the Roth
            // rate; both changes go to a single review.
            Do("type savings_rate_edit_text 8", "done savings_rate_edit_text", "tap Roth", "type savings_rate_edit_text 1", "done savings_rate_edit_text",
                "tap bottomSheetPositiveButton");
            Assert.Contains("== SavingsRateReviewActivity ==", Screen);
            Assert.Contains("amount_1 (AppCompatTextView): 8%", Screen);
            // The second row shows the Roth rate from before, 2%.
            Assert.Contains("previous_amount_2 (AppCompatTextView): WAS 2%", Screen);

            Do("tap confirm_button", "tap okButton");
            Assert.Contains("description (AppCompatTextView): You are saving 8% of your pay as pre-tax.", Screen);
            Assert.Contains("description (AppCompatTextView): You are saving 1% of your pay as roth.", Screen);
        }

        [Fact]
        public void ACutShowsTheServersConsequencesAndNothingIsStoredWithoutSubmit()
        {
            OpenTheEditor();
            // Going from 6 to 4 is a cut, so the consequences page opens with amounts worked out
            // by the server.
            Do("type savings_rate_edit_text 4", "done savings_rate_edit_text", "tap bottomSheetPositiveButton");
            Assert.Contains("== SavingsRateConsequencesActivity ==", Screen);
            Assert.Contains("Saving $130.00 less each month could lower your monthly retirement income by $223.78.", Screen);

            // Not sure opens the retirement outlook, and back returns to the editor itself.
            Do("tap not_sure_button");
            Assert.Contains("toolBarTitle (AppCompatTextView): Retirement outlook", Screen);
            Do("back");
            Assert.Contains("== SavingsRateActivity ==", Screen);

            // Stay leaves without submitting; after the restart the editor still shows 6, so
            // nothing was sent.
            Do("type savings_rate_edit_text 4", "done savings_rate_edit_text", "tap bottomSheetPositiveButton", "tap stay_button");
            Restart();
            OpenTheEditor();
            Assert.Contains("savings_rate_edit_text (AppCompatEditText): 6", Screen);
        }

        [Fact]
        public void ARateTheServerRefusesStaysInTheEditorAndClosingAsksToDiscard()
        {
            OpenTheEditor();
            // 99 is refused, and the editor stays open with an alert.
            Do("type savings_rate_edit_text 99", "done savings_rate_edit_text", "tap bottomSheetPositiveButton");
            Assert.Contains("== SavingsRateActivity ==", Screen);
            Assert.Contains("message (TextView): Your savings rate couldn't be updated.", Screen);

            // button1 closes the alert, the toolbar asks whether to discard, and the dashboard
            // then shows the old 6%.
            Do("tap button1", "tap toolbar");
            Assert.Contains("message (TextView): Discard your changes?", Screen);
            Do("tap button1");
            Assert.Contains("description (AppCompatTextView): You are saving 6% of your pay as pre-tax.", Screen);
        }

        [Fact]
        public void TheReadOnlyPlansCardDoesNotOpenTheEditor()
        {
            // Plan 1's card shows its rate as dollars per paycheck, and tapping it leaves the
            // dashboard open.
            OpenTheEditor(plan: 1);
            Assert.Contains("== BaseNavBarActivity ==", Screen);
            Assert.Contains("description (AppCompatTextView): You are saving $150 per paycheck as pre-tax.", Screen);
        }
    }
}
