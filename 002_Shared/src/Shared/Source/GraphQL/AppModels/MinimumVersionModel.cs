/*
 * Reads the minimum supported Android and iOS build numbers from a version response into a
 * two-field model.
 */
using Shared.Source.GraphQL.ResponseModels.MinimumVersionResponse;

namespace Shared.Source.GraphQL.AppModels
{
    public class MinimumVersionModel
    {
        public long Android { get; internal set; }
        public long IOS { get; internal set; }

        public static MinimumVersionModel FromApiData(MinimumVersionResponse apiData)
        {
            // No null checks: a response without Data or MinimumSupportedBuildNumber throws here.
            var android = apiData.Data.MinimumSupportedBuildNumber.Android;
            var ios = apiData.Data.MinimumSupportedBuildNumber.IOs;

            return new MinimumVersionModel {Android = android, IOS = ios};
        }
    }
}
