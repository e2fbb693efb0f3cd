/*
 * Deserialization shape for a profile response: each Employee node under Data.Plans.Nodes pairs an
 * IId with its plan name and the first name from PersonalInformation, and Errors carries any
 * messages the server returned.
 */
namespace Shared.Source.GraphQL.ResponseModels.ProfileResponse
{
    public class ProfileResponse
    {
        public Data Data { get; set; }
        public Error[] Errors { get; set; }
    }
    public class Data
    {
        public EmployeeConnection Plans { get; set; }
    }
    public class EmployeeConnection
    {
        public Employee[] Nodes { get; set; }
    }
    public class Employee
    {
        public long IId { get; set; }
        public string PlanName { get; set; }
        public PersonalInformation PersonalInformation { get; set; }
    }
    public class PersonalInformation
    {
        public string FirstName { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
