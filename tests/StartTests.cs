/*
 * Checks the first screen, the plan picker and a dashboard after login, that every plan brand with
 * its own logo gets a different one, and the alert for an empty password.
 */
using System;
using System.Linq;
using AndroidApp.Source;
using Autofac;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util;
using Xunit;

namespace Tests
{
    public class StartTests : DeviceFixture
    {
        [Fact]
        public void TheAppStartsAtLoginAndThePlanPickerOpensTheProfileOrAPlansDashboard()
        {
            Assert.Contains("== LoginActivity ==", Screen);
            Assert.Contains("rememberMeLabel (AppCompatTextView): Remember me", Screen);

            LogIn();
            Assert.Contains("planPickerCardPlanBalance (AppCompatTextView): $95,257.93", Screen);
            // Both plans' balances appear on the plan picker.
            Assert.Contains("planPickerCardPlanBalance (AppCompatTextView): $21,556.34", Screen);

            Do("tap profileButtonContainer");
            Assert.Contains("== ProfileActivity ==", Screen);

            Do("back", "item planPickerRecyclerView 0");
            Assert.Contains("== BaseNavBarActivity ==", Screen);
            // The dashboard shows the same balance as the first plan's card.
            Assert.Contains("dash_collapsing_toolbar (CollapsingToolbarLayout): $95,257.93", Screen);
            Assert.Contains("rate (AppCompatTextView): 6%", Screen);
            Assert.DoesNotContain("crashed", Screen);
        }

        [Fact]
        public void EachPlanBrandShowsItsOwnLogo()
        {
            // Maps every brand value and drops those that fall back to the default image; if two
            // brands shared a logo, the count of 3 would not match the 2 distinct values.
            var branding = EmployeeMobileApp.Container.Resolve<IBrandingHelper>();
            var logos = Enum.GetValues<DashboardModel.BrandIdentifier>().Select(brand => branding.MapBrand(brand))
                .Where(brand => brand.ImageResource != branding.Default.ImageResource).Select(brand => brand.ImageResource).ToList();
            Assert.Equal(logos.Count, logos.Distinct().Count());
        }

        [Fact]
        public void AnEmptyPasswordShowsTheAppsAlertAndStaysOnLogin()
        {
            // The password is left empty.
            Do("type username jane", "tap loginButton");

            Assert.Contains("== LoginActivity ==", Screen);
            Assert.Contains("-- dialog --", Screen);
            Assert.Contains("Oops", Screen);
        }
    }
}
