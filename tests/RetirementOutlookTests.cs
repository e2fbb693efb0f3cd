/*
 * Tests the planning tab's retirement outlook: asking for a salary when the plan has none, the
 * calculator's limits and recomputing, confirming a savings rate change through to the dashboard,
 * and the analytics event sent on cancel. That event is read from Log, which receives everything
 * written to Console.Error while the test runs.
 */
using Xunit;

namespace Tests
{
    public class RetirementOutlookTests : DeviceFixture
    {
        [Fact]
        public void ThePlanWithoutASalaryAsksForItRefusesZeroAndThenShowsTheCalculator()
        {
            LogIn();
            // The second plan has no salary, so the tab opens on the salary question first.
            Do("item planPickerRecyclerView 1", "tap baseNavbarPlanningButton");
            Assert.Contains("retirement_salary_gate_edit_text_title (AppCompatTextView): What is your salary?", Screen);

            // A salary of 0 is refused with the app's general error.
            Do("type retirement_salary_gate_edit_text 0", "done retirement_salary_gate_edit_text");
            Assert.Contains("There was an error processing your request.", Screen);

            // button1 closes the error; a salary of 65000 gives $2,754.39 a month and is shown
            // back with a grouping comma.
            Do("tap button1", "type retirement_salary_gate_edit_text 65000", "done retirement_salary_gate_edit_text");
            Assert.Contains("perMonthValue (AppCompatTextView): $2,754.39", Screen);
            Assert.Contains("retirementOutlookCalculatorSalaryValue (AppCompatEditText): 65,000", Screen);

            // A long run of digits typed after the formatted salary must not crash the app.
            Do("type retirementOutlookCalculatorSalaryValue 65,0001234567890123456789");
            Assert.DoesNotContain("crashed", Screen);
        }

        [Fact]
        public void CalculatorChangesAreRecomputedConfirmedAndShownOnTheDashboard()
        {
            LogIn();
            Do("item planPickerRecyclerView 0", "tap baseNavbarPlanningButton", "tap retirementOutlookCalculatorRetirementAgeTouch",
                "type retirementOutlookCalculatorRetirementAgeValue 95");
            // Typing 95 leaves 91 in the field, so the age is capped at 91.
            Assert.Contains("retirementOutlookCalculatorRetirementAgeValue (AppCompatEditText): 91", Screen);

            // Age 67 with an 8% rate gives $4,966.20 a month.
            Do("type retirementOutlookCalculatorRetirementAgeValue 67", "done retirementOutlookCalculatorRetirementAgeValue", "type rateValue 8", "done rateValue");
            Assert.Contains("perMonthValue (AppCompatTextView): $4,966.20", Screen);

            Do("tap bottomSheetPositiveButton");
            // Only the rate change from 6% to 8% needs confirming; cancel returns to the
            // calculator with the entered age still in place.
            Assert.Contains("top_text (AppCompatTextView): Please confirm changing your pre-tax savings rate from 6% to 8%.", Screen);
            Do("tap cancel_button");
            Assert.Contains("retirementOutlookCalculatorRetirementAgeValue (AppCompatEditText): 67", Screen);

            // Confirm and OK lead back to the dashboard, which shows the new income and rate.
            Do("tap bottomSheetPositiveButton", "tap confirm_button", "tap okButton");
            Assert.Contains("monthlyIncomeText (AppCompatTextView): $4,966.20", Screen);
            Assert.Contains("description (AppCompatTextView): You are saving 8% of your pay as pre-tax.", Screen);
        }

        [Fact]
        public void CancellingReportsOnlyTheValuesThatChanged()
        {
            LogIn();
            // Only the age is changed before cancelling, so the event must name Age and nothing
            // else.
            Do("item planPickerRecyclerView 0", "tap baseNavbarPlanningButton", "tap retirementOutlookCalculatorRetirementAgeTouch",
                "type retirementOutlookCalculatorRetirementAgeValue 67", "done retirementOutlookCalculatorRetirementAgeValue", "tap bottomSheetNegativeButton");
            Assert.Contains("event ret_outlook_cancel Bundle[[retirement_outlook_changes, Age]]", Log.ToString());
        }
    }
}
