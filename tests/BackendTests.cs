/*
 * Checks that the app's IVeldaniaApi refuses a dashboard query made before any sign-in. The call
 * must throw an AuthException of type NotAuthenticated rather than return data.
 */
using System.Threading.Tasks;
using AndroidApp.Source;
using Autofac;
using Shared.Source.Api.Auth;
using Shared.Source.Api.Veldania;
using Xunit;

namespace Tests
{
    public class BackendTests : DeviceFixture
    {
        [Fact]
        public async Task AQueryBeforeLoggingInFailsAsNotAuthenticated()
        {
            // Takes the implementation registered in the app's static Autofac container, not one
            // built by the test.
            var api = EmployeeMobileApp.Container.Resolve<IVeldaniaApi>();

            var error = await Assert.ThrowsAsync<AuthException>(() => api.GetDashboardData(1));
            Assert.Equal(AuthException.ExceptionType.NotAuthenticated, error.ErrorType);
        }
    }
}
