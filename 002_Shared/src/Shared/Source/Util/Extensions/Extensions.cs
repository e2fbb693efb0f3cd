using System;

namespace Shared.Source.Util.Extensions
{
    public static class Extensions
    {
        // Let ~ Applies a function to the value, and returns the modified value
        //
        // source.Let { it.run() }
        // Roughly equivalent to ::
        //   run(source)
        //   source

        // (some_val?.let { it + 3 } ?? 0).Let { denominator -> 19 / denominator }
        // is roughly equivalent to ...
        // val someCond = some_val ?: 0
        // 19 / someCond
        //
        // or:
        //
        // example = (x: {
        //     return x
        // })(value)
        public static TResult Let<TSource, TResult>(this TSource? source, Func<TSource, TResult> action)
            where TSource : struct
            where TResult : class
        {
            // A null source gives null without calling action.
            return source.HasValue ? action(source.Value) : default(TResult);
        }

        /// <summary>
        /// Lifts a struct result into a nullable so a null source can give null, e.g. a null string
        /// with s =&gt; s.Length gives null.
        /// </summary>
        public static TResult? Let<TSource, TResult>(this TSource source, Func<TSource, TResult> action)
            where TSource : class
            where TResult : struct
        {
            return source != null ? action(source) : default(TResult?);
        }

        // Let ~ Performs an action on the value, and doesn't return anything
        //
        // source.Let { it.run() }
        // Roughly equivalent to ::
        //   run(source)
        //

        public static void Let<TSource>(this TSource? source, Action<TSource> action) where TSource : struct
        {
            // A null source skips action.
            if (source == null) return;

            action(source.Value);
        }

        public static void Let<TSource>(this TSource source, Action<TSource> action) where TSource : class
        {
            if (source == null) return;

            action(source);
        }

        /// <summary>
        /// Unlike Let, action always runs, even when source is null.
        /// </summary>
        public static TResult Transform<TResult, TSource>(this TSource source, Func<TSource, TResult> action)
        {
            return action(source);
        }
    }
}
