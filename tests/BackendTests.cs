using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using GraphQL.Client.Http;
using Newtonsoft.Json;
using Shared.Source.Api.Auth;
using Shared.Source.Api.Support;
using Shared.Source.Api.Veldania;
using Shared.Source.Config;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Session;
using Xunit;

namespace Tests
{
    public class BackendTests
    {
        private readonly UserAccessController _userAccess;
        private readonly VeldaniaApi _api;
        private readonly VeldaniaRepository _repository;

        public BackendTests()
        {
            VeldaniaServerHost.Start();
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var config = new AppConfiguration();
            var clientController = new ClientController(new GraphQlClient(new GraphQLHttpClient(config["VeldaniaGraphQLUrl"])));
            var settings = new FakeSettingsStore();
            _userAccess = new UserAccessController(new AuthApi(new HttpClient(), new JsonSerializer(), config), settings,
                new RefreshTokenStore(), clientController, settings, new FakeBiometricsController());
            _api = new VeldaniaApi(clientController);
            _repository = new VeldaniaRepository(_api, _userAccess, new FakePlatform());
        }

        [Fact]
        public async Task LoginThenTheDashboardAndTheSelectedPlansSavingsRatesComeFromTheServer()
        {
            await _userAccess.Login("jane", "retire123");
            Assert.Equal("jane", _userAccess.UserName);

            var dashboard = await _repository.GetDashboardDataObservable();
            Assert.Equal(new long[] {300112, 300245}, dashboard.Plans.Select(plan => plan.IId));

            _repository.SetSelectedPlanIid(300245);
            var savingsRates = await _repository.GetSavingsRatesObservable();
            Assert.Equal(300245, savingsRates.IId);
            Assert.True(savingsRates.ReadOnly);
            Assert.Equal(SavingsRateModel.DeferralTaxType.PreTax, savingsRates.Deferrals.Single().TaxType);
        }

        [Fact]
        public async Task AWrongPasswordAndAMissingTokenFailAsTheAppExpects()
        {
            var login = await Assert.ThrowsAsync<AuthException>(async () => await _userAccess.Login("jane", "wrong"));
            Assert.Equal(AuthException.ExceptionType.InvalidUsernameOrPassword, login.ErrorType);

            var query = await Assert.ThrowsAsync<AuthException>(() => _api.GetDashboardData(1));
            Assert.Equal(AuthException.ExceptionType.NotAuthenticated, query.ErrorType);
        }
    }
}
