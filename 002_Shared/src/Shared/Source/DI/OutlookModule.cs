/*
 * Registers the retirement outlook data repository as one shared instance and four outlook view
 * models as new instances per resolve. Any of these view models that depends on the repository
 * receives the same repository object.
 */
using Autofac;
using Shared.Source.App.HtmlDialogs;
using Shared.Source.App.RetirementOutlook;

namespace Shared.Source.DI
{
    public class OutlookModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<RetirementOutlookDataRepository>().As<IRetirementOutlookDataRepository>().SingleInstance();
            builder.RegisterType<SalaryGateViewModel>();
            builder.RegisterType<RetirementOutlookCalculatorViewModel>();
            builder.RegisterType<RetirementOutlookConfirmViewModel>();
            builder.RegisterType<RetirementOutlookHowWeCalculateViewModel>();
        }
    }
}
