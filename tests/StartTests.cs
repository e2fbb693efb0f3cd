using Xunit;

namespace Tests
{
    public class StartTests : DeviceFixture
    {
        [Fact]
        public void TheAppStartsAtLoginAndAPlanOpensItsDashboardFromTheServersData()
        {
            Assert.Contains("== LoginActivity ==", Screen);
            Assert.Contains("rememberMeLabel (AppCompatTextView): Remember me", Screen);

            LogIn();
            Assert.Contains("== PlanPickerActivity ==", Screen);
            Assert.Contains("planPickerCardPlanName (AppCompatTextView): Northwind Traders 401(k) Retirement Plan", Screen);
            Assert.Contains("planPickerCardPlanName (AppCompatTextView): Contoso Health 403(b) Savings Plan", Screen);

            Do("item planPickerRecyclerView 0");
            Assert.Contains("== BaseNavBarActivity ==", Screen);
            Assert.Contains("dash_collapsing_toolbar (CollapsingToolbarLayout): $95,257.93", Screen);
            Assert.Contains("rate (AppCompatTextView): 6%", Screen);
            Assert.DoesNotContain("crashed", Screen);
        }

        [Fact]
        public void AnEmptyPasswordShowsTheAppsAlertAndStaysOnLogin()
        {
            Do("type username jane", "tap loginButton");

            Assert.Contains("== LoginActivity ==", Screen);
            Assert.Contains("-- dialog --", Screen);
            Assert.Contains("Oops", Screen);
        }
    }
}
