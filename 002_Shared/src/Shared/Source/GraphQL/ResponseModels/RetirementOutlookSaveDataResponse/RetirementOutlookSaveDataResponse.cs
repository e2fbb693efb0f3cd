/*
 * Deserialization shape for the result of saving retirement outlook fields:
 * Data.SaveRetirementOutlookFields reports a single Success flag, and Errors lists any messages
 * the server returned.
 */
namespace Shared.Source.GraphQL.ResponseModels.RetirementOutlookSaveDataResponse
{
    public class RetirementOutlookSaveDataResponse
    {
        public Data Data { get; set; }
        public Error[] Errors { get; set; }
    }
    public class Data
    {
        public SaveRetirementOutlookFieldsResult SaveRetirementOutlookFields { get; set; }
    }
    public class SaveRetirementOutlookFieldsResult
    {
        public bool Success { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
