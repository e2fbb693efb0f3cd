/*
 * Registers the login view model with a new instance for each resolve.
 */
using Autofac;
using Shared.Source.App.Login;

namespace Shared.Source.DI
{
    public class LoginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<LoginViewModel>();
        }
    }
}
