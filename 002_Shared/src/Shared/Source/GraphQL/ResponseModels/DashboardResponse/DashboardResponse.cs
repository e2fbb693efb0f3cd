/*
 * Deserialization target for the Dashboard query. Data holds two independent parts: Configuration,
 * with the card and feature types for the build sent in the filter, and Plans.Nodes, with one
 * Employee per plan carrying availability, branding, first name, balances, deferral tax types,
 * outlook availability and status. Errors carries GraphQL error messages.
 */
namespace Shared.Source.GraphQL.ResponseModels.DashboardResponse
{
    public class DashboardResponse
    {
        public Data Data { get; set; }
        public Error[] Errors { get; set; }
    }

    public class Data
    {
        public AppConfiguration Configuration { get; set; }
        public EmployeeConnection Plans { get; set; }
    }

    public class AppConfiguration
    {
        /// <summary>
        /// Each element carries only a card type, so the order and presence of dashboard cards come
        /// entirely from this array.
        /// </summary>
        public IDashboardCardConfig[] Cards { get; set; }
        public IAppFeatureConfig[] Features { get; set; }
    }

    public class IDashboardCardConfig
    {
        public DashboardCardEnum CardType { get; set; }
    }

    public class IAppFeatureConfig
    {
        public AppFeatureEnum FeatureType { get; set; }
    }

    public class EmployeeConnection
    {
        public Employee[] Nodes { get; set; }
    }

    public class Employee
    {
        public long IId { get; set; }
        public PlanAvailabilityInformation PlanAvailabilityInformation { get; set; }
        public string PlanName { get; set; }
        public string PlanId { get; set; }
        public string CustomerServiceNumber { get; set; }
        public Branding PlanBrand { get; set; }
        public PersonalInformation PersonalInformation { get; set; }
        public PlanFinancialSummary FinancialSummary { get; set; }
        public RetirementOutlook RetirementOutlook { get; set; }
        public AccountStatus Status { get; set; }
    }

    public class PlanFinancialSummary
    {
        /// <summary>
        /// An array, not a single value, because the query's balance field returns a list of
        /// amounts, each with its own balance and price dates.
        /// </summary>
        public BalanceAsOfDate[] Balance { get; set; }
        public DeferralsInformation SavingsRate { get; set; }
    }

    public class BalanceAsOfDate
    {
        public decimal Amount { get; set; }
        public System.DateTime? BalanceDate { get; set; }
        public System.DateTime? PriceDate { get; set; }
    }

    public class DeferralsInformation
    {
        /// <summary>
        /// Only the tax type of each deferral is selected here; the amounts come from the
        /// SavingsRate query.
        /// </summary>
        public Deferral[] Deferrals { get; set; }
    }

    public class Deferral
    {
        public DeferralTaxType TaxType { get; set; }
    }

    public class PersonalInformation
    {
        public string FirstName { get; set; }
    }

    public class PlanAvailabilityInformation
    {
        public bool IsInConversion { get; set; }
        public bool IsShutOff { get; set; }
    }

    public class Branding
    {
        public BrandIdentifier Brand { get; set; }
        public string FundDisclaimerText { get; set; }
    }

    public class RetirementOutlook
    {
        /// <summary>
        /// Only this flag is fetched here; projections come from the RetirementOutlook queries.
        /// </summary>
        public bool IsAvailable { get; set; }
    }

    public class Error
    {
        public string Message { get; set; }
    }
}
