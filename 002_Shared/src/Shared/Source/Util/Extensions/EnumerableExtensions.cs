/*
 * LINQ helpers for nullable values, index-aware projection and pairing two sequences by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Source.Util.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> FilterNonNull<T>(
            this IEnumerable<T?> list
        ) where T : struct
        {
            return list.Where(it => it.HasValue).Select(it => it.Value);
        }

        public static List<T> ToListOrEmpty<T>(
            this IEnumerable<T> list
        )
        {
            // A null sequence gives a new empty list instead of throwing.
            return list?.ToList() ?? new List<T>();
        }

        public static TSource? ElementAtOrNull<TSource>(
            this IEnumerable<TSource> source,
            int index
        ) where TSource: struct
        {
            try
            {
                // An index that is out of range or negative, or a null source, makes ElementAt
                // throw, which is turned into null.
                return source.ElementAt(index);
            }
            catch
            {
                return null;
            }
        }

        public static IEnumerable<TResult> SelectWithIndex<TSource, TResult>(
            this IEnumerable<TSource> source,
            Func<int, TSource, TResult> selector
        ) {
            return source.Select(
                (it, index) => selector(index, it)
            );
        }

        public static IEnumerable<(TSourceA, TSourceB)> Combine<TSourceA, TSourceB>(
            this IEnumerable<TSourceA> sourceA,
            IEnumerable<TSourceB> sourceB
        ) {
            // The result has as many pairs as sourceA. Where sourceB is shorter, the second item
            // is default: [1,2,3] with ["a"] gives (1,"a"), (2,null), (3,null). sourceB is walked
            // again for each index.
            return sourceA.SelectWithIndex((index, itA) =>
            {
                var itB = sourceB.ElementAtOrDefault(index);
                return (itA, itB);
            });
        }



    }
}
