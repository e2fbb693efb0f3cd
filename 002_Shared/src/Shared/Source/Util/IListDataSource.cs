/*
 * Contract for indexed list data, with lookup of an item's position by predicate.
 */
using System;

namespace Shared.Source.Util
{
    public interface IListDataSourceItem
    {
    }

    public interface IListDataSource<T>
    {
        T ItemAtIndex(int index);

        int ItemCount();

        int FindItemPosition(Func<T, bool> search);
    }
}
