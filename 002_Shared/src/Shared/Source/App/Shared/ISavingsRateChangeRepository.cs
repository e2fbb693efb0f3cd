/*
 * Stores and returns a SavingsRateChange through a paired getter and setter method.
 */
using Shared.Source.GraphQL.AppModels;

namespace Shared.Source.App.Shared
{
  public interface ISavingsRateChangeRepository
  {
    SavingsRateChange GetSavingsRateChanges();

    void SetSavingsRateChanges(SavingsRateChange savingsRateChange);
  }
}
