/*
 * UI tests that drive the app through DeviceFixture helpers: LogIn, Restart,
 * RestartWithServerData, and Do with text commands such as "item list index", "tap id", "type id
 * text" or "back". Each test then asserts on the text dump in Screen or on Log. Between them the
 * tests cover the dashboard cards, the activity history, the salary entry on the outlook card, the
 * disclosures, the error state of a failing card, the profile with plan switching and logout, and
 * a debug-menu flag that lasts through a restart.
 */
using System;
using System.Globalization;
using Android.Views;
using AndroidX.AppCompat.App;
using Xunit;

namespace Tests
{
    public class DashboardTests : DeviceFixture
    {
        /// <summary>
        /// Formats the day that many days before today as MM/dd/yyyy in the invariant culture, so
        /// date assertions hold whatever day the tests run; DaysAgo(1) is yesterday.
        /// </summary>
        private static string DaysAgo(int days) => DateTime.Today.AddDays(-days).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

        [Fact]
        public void TheDashboardCardsShowThePlansDataAndTheFullHistoryGoesBackFurtherThanTheCard()
        {
            LogIn();
            // Index 0 of the plan picker opens the first plan, whose balance date, deferrals,
            // income projection and rate of return are checked below.
            Do("item planPickerRecyclerView 0");
            Assert.Contains("dash_collapsing_balance_sub (TextView): As of " + DaysAgo(1), Screen);
            Assert.Contains("description (AppCompatTextView): You are saving 6% of your pay as pre-tax.", Screen);
            Assert.Contains("description (AppCompatTextView): You are saving 2% of your pay as roth.", Screen);
            Assert.Contains("monthlyIncomeText (AppCompatTextView): $4,336.40", Screen);
            Assert.Contains("rate_of_return_text (TextView): 7.34%", Screen);
            // The card's newest entry is three days old, while the entry 87 days old is left off
            // the card; the full history opened next does list it.
            Assert.Contains("recycler_view[0] entry_date (AppCompatTextView): " + DaysAgo(3), Screen);
            Assert.DoesNotContain(DaysAgo(87), Screen);

            // Follows the see-activity link inside the fourth card (index 3) of the dashboard
            // list.
            Do("item dashboard_card_list 3 see_activity_link");
            Assert.Contains("toolbar (Toolbar): Activity history", Screen);
            Assert.Contains("entry_date (AppCompatTextView): " + DaysAgo(87), Screen);
            Assert.Contains("entry_subtitle_amount (AppCompatTextView): Previously $50.00", Screen);

            // Back on the dashboard, screen readers read it again.
            Do("tap toolbar");
            // Finds the dashboard fragment by its tag in the current activity's support fragment
            // manager; the cast expects that activity to be an AppCompatActivity.
            var dashboard = ((AppCompatActivity) AndroidStandIn.Device.CurrentActivity).SupportFragmentManager.FindFragmentByTag("Dashboard");
            Assert.Equal(ImportantForAccessibility.Yes, dashboard.View.ImportantForAccessibility);
        }

        [Fact]
        public void TheRateOfReturnCardOpensItsDialogWhichClosesFromItsToolbar()
        {
            LogIn();
            // Card index 2 is the rate of return card; tapping its container opens a dialog with a
            // toolbar and a web view.
            Do("item planPickerRecyclerView 0", "item dashboard_card_list 2 dashboard_cell_card_container");
            Assert.Contains("toolbar (Toolbar): Rate of return", Screen);
            Assert.Contains("html_dialog_webview (WebView): Your rate of return", Screen);

            // Closing from the toolbar must come back to the dashboard, shown by the first plan's
            // balance in the collapsing toolbar.
            Do("tap toolbar");
            Assert.Contains("dash_collapsing_toolbar (CollapsingToolbarLayout): $95,257.93", Screen);
        }

        [Fact]
        public void ThePlanWithoutASalaryTakesItOnTheOutlookCardSavesItAndShowsTheProjection()
        {
            LogIn();
            // The second plan (index 1) has no salary yet, so its outlook card at index 1 asks for
            // one.
            Do("item planPickerRecyclerView 1", "item dashboard_card_list 1 dashboard_cell_card_container");
            Assert.Contains("salaryEntrySubtitle (AppCompatTextView): What is your salary?", Screen);

            // Pressing done saves the typed salary, after which the card shows a projection built
            // from it.
            Do("type salaryEntryEditText 65000", "done salaryEntryEditText");
            Assert.Contains("monthlyIncomeText (AppCompatTextView): $2,754.39", Screen);

            // The planning tab must show the saved salary, formatted with a grouping separator.
            Do("tap baseNavbarPlanningButton");
            Assert.Contains("retirementOutlookCalculatorSalaryValue (AppCompatEditText): 65,000", Screen);
        }

        [Fact]
        public void TheDisclosuresSheetOpensTheTermsAndDialsThePlansPhone()
        {
            LogIn();
            // Card index 5 holds the disclosures, whose terms link opens
            // TermsAndConditionsActivity.
            Do("item planPickerRecyclerView 0", "item dashboard_card_list 5 dashboard_cell_card_container", "tap dashboard_disclosures_terms");
            Assert.Contains("== TermsAndConditionsActivity ==", Screen);

            // After going back, the phone number must leave the app as a DIAL intent, which the
            // fixture writes into Screen.
            Do("back", "tap dashboard_disclosures_phone_number");
            Assert.Contains("sent outside the app: android.intent.action.DIAL tel:1-800-555-0143", Screen);
        }

        [Fact]
        public void ACardWhoseRequestFailsShowsItsErrorState()
        {
            // Changes the server data and restarts before logging in; without rateOfReturn on the
            // first plan's summary, the rate of return card's request fails.
            RestartWithServerData(data =>
            {
                data["users"][0]["plans"][0]["financialSummary"].AsObject().Remove("rateOfReturn");
                data["configuration"]["cards"].AsArray().RemoveAt(4); // no recent activity card
            });

            LogIn();
            Do("item planPickerRecyclerView 0");
            // Only that card turns into its error state: the outlook card keeps the same income as
            // in the first test, nothing crashes, and one card error is logged.
            Assert.Contains("explanation_text (TextView): Your rate of return couldn't be loaded.", Screen);
            Assert.Contains("monthlyIncomeText (AppCompatTextView): $4,336.40", Screen);
            Assert.DoesNotContain("crashed", Screen);
            Assert.Contains("event dashboard_error_card_load Bundle[[error_count, 1], [error_list,", Log.ToString());
        }

        [Fact]
        public void TheProfileShowsTheParticipantSwitchesPlansAndLogsOutAfterConfirming()
        {
            LogIn();
            Do("item planPickerRecyclerView 0", "tap dash_profile_button_container");
            Assert.Contains("first_name (TextView): Jane", Screen);
            Assert.Contains("plan_name (TextView): Northwind Traders 401(k) Retirement Plan", Screen);

            // Picking the second plan card switches the dashboard to that plan's balance.
            Do("item plan_cards_holder 1");
            Assert.Contains("dash_collapsing_toolbar (CollapsingToolbarLayout): $21,556.34", Screen);

            Do("tap dash_profile_button_container", "tap log_out_button");
            Assert.Contains("message (TextView): Are you sure you want to log out?", Screen);
            // button1 is the confirming button of the logout dialog, so tapping it returns to the
            // login screen.
            Do("tap button1");
            Assert.Contains("== LoginActivity ==", Screen);
        }

        [Fact]
        public void AFlagSwitchedInTheDebugMenuChangesTheAppAndOutlastsARestart()
        {
            // Tapping the logo before login opens the debug menu, which shows the deployment
            // environment.
            Do("tap logo");
            Assert.Contains("Deployment Environment: DEV", Screen);
            // Toggles the first flag in the list and closes the menu; with that flag switched, the
            // profile shows no plan cards.
            Do("item list 0", "tap closeButton");
            LogIn();
            Do("item planPickerRecyclerView 0", "tap dash_profile_button_container");
            Assert.Contains("first_name (TextView): Jane", Screen);
            Assert.DoesNotContain("plan_cards_holder", Screen);

            // After the restart, the build number in the profile reopens the flag list, where
            // PlanPicker must still read Off.
            Restart();
            LogIn();
            Do("item planPickerRecyclerView 0", "tap dash_profile_button_container", "tap build_number");
            Assert.Contains("list[0] text1 (TextView): PlanPicker: Off", Screen);
        }
    }
}
