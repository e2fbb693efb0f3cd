/*
 * Deserialization shape for a minimum-supported-version response: Data.MinimumSupportedBuildNumber
 * holds one build number per platform as a long, with no Plans wrapper, unlike the plan-scoped
 * responses.
 */
namespace Shared.Source.GraphQL.ResponseModels.MinimumVersionResponse
{
    public class MinimumVersionResponse
    {
        public Data Data { get; set; }
        public Error[] Errors { get; set; }
    }
    public class Data
    {
        public MinimumSupportedBuildNumber MinimumSupportedBuildNumber { get; set; }
    }
    public class MinimumSupportedBuildNumber
    {
        public long Android { get; set; }
        public long IOs { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
