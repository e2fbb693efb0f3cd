/*
 * Marker interface for data handed to a view model's SetUp; declares no members.
 */
namespace Shared.Source.App.Base
{
    public interface ISetupData
    {
    }
}
