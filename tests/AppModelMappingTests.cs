/*
 * Checks that turning a dashboard response into a DashboardModel keeps only the feature types the
 * app knows. In this test, a feature named DEFAULT is dropped and VESTEDBALANCES is kept.
 */
using Newtonsoft.Json.Linq;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.GraphQL.ResponseModels.DashboardResponse;
using Xunit;

namespace Tests
{
    public class AppModelMappingTests
    {
        [Fact]
        public void AFeatureTheAppDoesNotKnowIsDropped()
        {
            // Json.NET's JObject.Parse accepts these unquoted names and single quotes. The empty
            // cards and plan nodes leave the features as the only thing the test looks at.
            var data = JObject.Parse("{ configuration: { cards: [], features: [ { featureType: 'VESTEDBALANCES' }, { featureType: 'DEFAULT' } ] }, plans: { nodes: [] } }");

            var model = DashboardModel.FromApiData(new DashboardResponse { Data = data.ToObject<Data>() });

            Assert.Equal(new[] { DashboardModel.FeatureType.VestedBalances }, model.Features);
        }
    }
}
