/*
 * Registers the app-wide services in Autofac, each as one shared instance for the container's
 * lifetime. Most are exposed through their interfaces. The GraphQL HTTP client is built from
 * configuration, so IAppConfiguration must be resolvable before it.
 */
using System.Net.Http;
using Autofac;
using GraphQL.Client.Http;
using Newtonsoft.Json;
using Shared.Source.Analytics;
using Shared.Source.Api.Auth;
using Shared.Source.Api.Support;
using Shared.Source.Api.Veldania;
using Shared.Source.Config;
using Shared.Source.Platform.DeepLinks;
using Shared.Source.Session;
using Shared.Source.Util;

namespace Shared.Source.DI
{
    public class AppModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AppConfiguration>().As<IAppConfiguration>().SingleInstance();
            // One HttpClient is reused for the whole app rather than created per request.
            builder.Register(c => new HttpClient()).SingleInstance();
            builder.Register(c => new JsonSerializer()).SingleInstance();
            // The URL is read when the client is first resolved; a missing "VeldaniaGraphQLUrl"
            // key passes null to the constructor.
            builder.Register(c => new GraphQLHttpClient(c.Resolve<IAppConfiguration>()["VeldaniaGraphQLUrl"])).SingleInstance();
            builder.RegisterType<GraphQlClient>().As<IGraphQlClient>().SingleInstance();
            builder.RegisterType<ClientController>().As<IClientController>().SingleInstance();
            builder.RegisterType<AuthApi>().As<IAuthApi>().SingleInstance();
            builder.RegisterType<VeldaniaApi>().As<IVeldaniaApi>().SingleInstance();
            builder.RegisterType<RefreshTokenStore>().As<IRefreshTokenStore>().SingleInstance();
            builder.RegisterType<UserAccessController>().As<IUserAccessController>().SingleInstance();
            builder.RegisterType<VeldaniaRepository>().As<IVeldaniaRepository>().SingleInstance();
            builder.RegisterType<AnalyticsController>().As<IAnalyticsController>().SingleInstance();
            builder.RegisterType<AppUpdater>().As<IAppUpdater>().SingleInstance();
            builder.RegisterType<DeepLinkParser>().As<IDeepLinkParser>().SingleInstance();
        }
    }
}
