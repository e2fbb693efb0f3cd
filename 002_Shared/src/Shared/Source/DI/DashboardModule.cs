/*
 * Registers the dashboard, savings-rate, investments, vested-balance and dialog view models, plus
 * two repositories. The repositories are single instances, so every view model that depends on
 * them gets the same object. View models use Autofac's default per-dependency lifetime: each
 * Resolve creates a new instance, and a disposable one is disposed with the scope that resolved
 * it.
 */
using System.Collections.Generic;
using Autofac;
using Shared.Source.App.ActivityHistory;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.Dashboard;
using Shared.Source.App.DebugMenu;
using Shared.Source.App.FullScreenError;
using Shared.Source.App.HtmlDialogs;
using Shared.Source.App.Investments.Old;
using Shared.Source.App.PlanPicker;
using Shared.Source.App.RateOfReturn;
using Shared.Source.App.Profile;
using Shared.Source.App.SavingsRate;
using Shared.Source.App.Shared;
using Shared.Source.App.VestedBalance;
using Shared.Source.GraphQL.AppModels;

namespace Shared.Source.DI
{
    public class DashboardModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The savings-rate change repository starts from a change with an empty SavingsRates
            // list, and that one instance is shared app-wide.
            builder.Register(c => new SavingsRateChangeRepository(new SavingsRateChange {SavingsRates = new List<SavingsRateChange.SavingsRate>()}))
                .As<ISavingsRateChangeRepository>().SingleInstance();
            builder.RegisterType<ConsequencesRepository>().As<IConsequencesRepository>().SingleInstance();

            // No lifetime is given, so each Resolve returns a new view model.
            builder.RegisterType<PlanPickerViewModel>();
            builder.RegisterType<DashboardViewModel>();
            builder.RegisterType<ActivityHistoryViewModel>();
            builder.RegisterType<ProfileViewModel>();
            builder.RegisterType<FullScreenErrorViewModel>();
            builder.RegisterType<DebugMenuViewModel>();

            builder.RegisterType<SavingsRateDetailsViewModel>();
            builder.RegisterType<SavingsRateConsequencesViewModel>();
            builder.RegisterType<SavingsRateReviewViewModel>();
            builder.RegisterType<SavingsRateNotAllowedViewModel>();
            builder.RegisterType<SuccessViewModel>();

            builder.RegisterType<AssetAllocationViewModel>();
            builder.RegisterType<FundDetailsViewModel>();
            builder.RegisterType<ModelMakeupListViewModel>();
            builder.RegisterType<AllFundsListViewModel>();
            builder.RegisterType<InvestmentsDetailViewModel>();
            builder.RegisterType<VestedBalanceViewModel>();
            builder.RegisterType<PreviousVestedBalanceViewModel>();

            builder.RegisterType<TermsAndConditionsViewModel>();
            builder.RegisterType<FinancialLiteracyViewModel>();
            builder.RegisterType<RateOfReturnViewModel>();
            builder.RegisterType<FundDisclaimerViewModel>();
            // The current and _Old fund disclaimer view models are separate registrations, so each
            // can be resolved on its own.
            builder.RegisterType<FundDisclaimerViewModel_Old>();
            builder.RegisterType<VestedBalanceDefinitionsViewModel>();
            builder.RegisterType<WhyMixMattersViewModel>();
        }
    }
}
