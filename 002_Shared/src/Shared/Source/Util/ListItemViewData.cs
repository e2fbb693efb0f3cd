/*
 * Empty marker types; each interface tags a kind of list item, such as a category, an investment,
 * a ring chart or an error state.
 */
namespace Shared.Source.Util
{
    public abstract class ListItemViewData
    {
    }

    public interface ITopCategory : IListDataSourceItem
    {
    }

    public interface ISubCategory : IListDataSourceItem
    {
    }

    public interface IInvestment : IListDataSourceItem
    {
    }

    public interface IRingChart : IListDataSourceItem
    {
    }

    public interface IErrorState : IListDataSourceItem
    {
    }
}
