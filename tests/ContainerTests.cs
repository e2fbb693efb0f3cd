using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Shared.Source.Analytics;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.Dashboard;
using Shared.Source.App.DebugMenu;
using Shared.Source.App.FullScreenError;
using Shared.Source.App.HtmlDialogs;
using Shared.Source.App.Investments.Old;
using Shared.Source.App.Login;
using Shared.Source.App.PlanPicker;
using Shared.Source.App.Profile;
using Shared.Source.App.RateOfReturn;
using Shared.Source.App.RetirementOutlook;
using Shared.Source.App.SavingsRate;
using Shared.Source.App.Shared;
using Shared.Source.App.VestedBalance;
using Shared.Source.Biometrics;
using Shared.Source.DI;
using Shared.Source.Platform;
using Shared.Source.Platform.DeepLinks;
using Shared.Source.Session;
using Shared.Source.Util;
using Xunit;

namespace Tests
{
    public class ContainerTests
    {
        // The registrations EmployeeMobileApp.OnCreate makes, with test doubles for the platform classes.
        public static IContainer BuildContainer(Action<ContainerBuilder> overrides = null)
        {
            var builder = new ContainerBuilder();
            var platform = new FakePlatform();
            var settings = new FakeSettingsStore();
            builder.RegisterInstance(platform).As<ILogger>().As<IPlatformSelector>().As<IPlatformAnalytics>().As<IBrandingHelper>().As<IVersionProvider>();
            builder.RegisterInstance(settings).As<ISettingsStore, ISecureStore>();
            builder.RegisterType<FakeBiometricsController>().As<IBiometricsController>().SingleInstance();
            builder.RegisterModule(new AppModule());
            builder.RegisterModule(new LoginModule());
            builder.RegisterModule(new DashboardModule());
            builder.RegisterModule(new OutlookModule());
            overrides?.Invoke(builder);
            return builder.Build();
        }

        [Fact]
        public async Task LoginViewModelLogsInAndThePlanPickerListsBothPlans()
        {
            VeldaniaServerHost.Start();
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var container = BuildContainer();

            var login = container.Resolve<LoginViewModel>();
            var destination = login.NavEvent.FirstAsync().Timeout(TimeSpan.FromSeconds(20)).ToTask();
            login.SetUp();
            login.HandleUsernameChanged("jane");
            login.HandlePasswordChanged("retire123");
            login.HandleLoginButtonPressed();
            Assert.Equal(LoginViewModel.NavigationDestination.PostLogin, await destination);

            var planPicker = container.Resolve<PlanPickerViewModel>();
            await planPicker.CardDataUpdated.FirstAsync().Timeout(TimeSpan.FromSeconds(20));
            Assert.Equal(2, planPicker.CardsList.ItemCount());

            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            container.Resolve<IRetirementOutlookDataRepository>().Data.SavingsRate = 0.06m; // as the calculator leaves it for its confirm screen

            foreach (var viewModel in new[]
            {
                typeof(DashboardViewModel), typeof(ProfileViewModel), typeof(DebugMenuViewModel), typeof(FullScreenErrorViewModel),
                typeof(SavingsRateDetailsViewModel), typeof(SavingsRateConsequencesViewModel), typeof(SavingsRateReviewViewModel),
                typeof(SavingsRateNotAllowedViewModel), typeof(SuccessViewModel), typeof(AssetAllocationViewModel),
                typeof(FundDetailsViewModel), typeof(ModelMakeupListViewModel), typeof(AllFundsListViewModel),
                typeof(InvestmentsDetailViewModel), typeof(VestedBalanceViewModel), typeof(PreviousVestedBalanceViewModel),
                typeof(SalaryGateViewModel), typeof(RetirementOutlookCalculatorViewModel), typeof(RetirementOutlookConfirmViewModel),
                typeof(TermsAndConditionsViewModel), typeof(FinancialLiteracyViewModel), typeof(RateOfReturnViewModel),
                typeof(FundDisclaimerViewModel), typeof(FundDisclaimerViewModel_Old), typeof(VestedBalanceDefinitionsViewModel),
                typeof(WhyMixMattersViewModel), typeof(RetirementOutlookHowWeCalculateViewModel),
                typeof(IUserAccessController), typeof(IDeepLinkParser)
            })
            {
                Assert.NotNull(container.Resolve(viewModel));
            }
        }

        [Fact]
        public async Task ComingBackAfterTheBackgroundTimeoutLogsTheUserOut()
        {
            VeldaniaServerHost.Start();
            var container = BuildContainer(builder => builder.RegisterType<UserAccessController>().As<IUserAccessController>().SingleInstance()
                .WithParameter("backgroundTimeout", (TimeSpan?) TimeSpan.FromMilliseconds(50)));
            var session = container.Resolve<IUserAccessController>();
            await session.Login("jane", "retire123").ToTask();

            session.AppDidBackground();
            Thread.Sleep(100);
            session.AppDidForeground();

            Assert.Equal(LogoutReason.Default, await session.UserHasBeenLoggedOutEvent.FirstAsync().Timeout(TimeSpan.FromSeconds(5)));
        }
    }
}
