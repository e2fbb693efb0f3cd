/*
 * Shares retirement outlook state: the override data, the original salary, retirement age and
 * assets, and the rates. The pre-tax rate is a plain int, while the Roth and after-tax rates are
 * nullable.
 */
using Shared.Source.GraphQL.AppModels;

namespace Shared.Source.App.RetirementOutlook
{
  public interface IRetirementOutlookDataRepository
  {
    RetirementOutlookOverrides Data { get; }

    bool RateChangeIsAllowed { get; set; }

    int OriginalPreTaxRate { get; set; }

    int? RothRate { get; set; }

    int? AfterTaxRate { get; set; }

    /// <summary>
    /// Returns the new rate as an int, alongside the original rate values kept here.
    /// </summary>
    int GetNewRateAsInt();

    decimal OriginalSalary { get; set; }

    decimal OriginalRetirementAge { get; set; }

    decimal OriginalAssets { get; set; }
  }
}
