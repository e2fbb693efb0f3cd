/*
 * Empty marker interface for investment detail item view models; no members.
 */
namespace Shared.Source.App.Investments.Old
{
    public interface IInvestmentsDetailItemViewModel
    {
    }
}
