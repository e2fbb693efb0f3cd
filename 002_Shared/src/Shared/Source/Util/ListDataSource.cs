/*
 * Wraps a caller-supplied list with count, indexed access, search, add and clear. ItemCount
 * reports 0 until SetData is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Source.Util
{
    public class ListDataSource<T> : IListDataSource<T> where T : IListDataSourceItem
    {
        private List<T> _itemViewData;

        public void SetData(List<T> newData)
        {
            // The list is stored by reference, so Add and Clear change the caller's list, and the
            // caller's later changes show here.
            _itemViewData = newData;
        }

        public int ItemCount()
        {
            return _itemViewData?.Count ?? 0;
        }

        public T ItemAtIndex(int index)
        {
            return _itemViewData.ElementAtOrDefault(index);
        }

        public int FindItemPosition(Func<T, bool> search)
        {
            var item = _itemViewData.FirstOrDefault(search);
            // Gives -1 when nothing matches; otherwise it gives the index of the first item equal
            // to the match.
            return item == null ? -1 : _itemViewData.IndexOf(item);
        }

        public void Add(IListDataSourceItem item)
        {
            // Does nothing before SetData. An item that isn't a T throws InvalidCastException.
            _itemViewData?.Add((T) item);
        }

        public void Clear()
        {
            _itemViewData?.Clear();
        }
    }
}
