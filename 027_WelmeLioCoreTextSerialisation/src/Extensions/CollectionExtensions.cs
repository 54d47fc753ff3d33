/*
 * Extension helpers for iterating and casting sequences and enumerators, and for binary searching
 * a List<T> with a delegate instead of an IComparer. Most helpers are iterator methods, so their
 * work, including any action or cast, runs only as the result is enumerated.
 * TextPositionMapCollection uses the BinarySearch pair to find the span that covers an offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Text.Serialisation.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Lazy: an element that is not a T throws InvalidCastException only when enumeration
        /// reaches it.
        /// </summary>
        public static IEnumerator<T> Cast<T>(this IEnumerator iterator)
        {
            while (iterator.MoveNext())
                yield return (T)iterator.Current;
        }

        public static IEnumerator<TBase> CastUpEnumerator<TBase, TDerived>(this IEnumerator<TDerived> source) where TDerived : TBase
        {
            while (source.MoveNext())
                yield return source.Current; //upcast
        }

        /// <summary>
        /// as gives null for an element that is not a TTo rather than throwing.
        /// </summary>
        public static IEnumerator<TTo> CastAsEnumerator<TFrom, TTo>(this IEnumerator<TFrom> source) where TTo : class
        {
            while (source.MoveNext())
                yield return source.Current as TTo;
        }

        public static IEnumerable<TTo> CastAsEnumerable<TFrom, TTo>(this IEnumerable<TFrom> source) where TTo : class
        {
            foreach (TFrom item in source)
                yield return item as TTo;
        }

        /// <summary>
        /// Uses Enumerable.Cast, so an element that is not a TTo throws InvalidCastException,
        /// whereas CastAsEnumerable gives null.
        /// </summary>
        public static IEnumerator<TTo> CastAsEnumerator<TFrom, TTo>(this IEnumerable<TFrom> source) where TTo : class
        {
            return source.Cast<TTo>().GetEnumerator();
        }

        /// <summary>
        /// Runs the action only as each item is pulled, so nothing happens unless the result is
        /// enumerated; ForEach below runs at once.
        /// </summary>
        public static IEnumerable<T> ForEachF<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
            {
                action(item);
                yield return item;
            }
        }

        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
                action(item);
        }

        public static IEnumerable<TResult> ForEachF<T, TResult>(this IEnumerable<T> enumeration, Func<T, TResult> process)
        {
            return enumeration.Select(process);
        }

        // Creates a lazy stream which filters elements from a dictionary
        public static IEnumerable<TKey> KeysWhere<TKey, TItem>(
            this Dictionary<TKey, TItem> dictSource, Func<KeyValuePair<TKey, TItem>, bool> funcFilter)
        {
            foreach (KeyValuePair<TKey, TItem> kvp in dictSource.Where(funcFilter))
                yield return kvp.Key;
        }

        /// <summary>
        /// The probe item is default(T) and is ignored; compare sees only the list element. It must
        /// return negative when the element lies before the target, positive when after, and zero
        /// on a match, and the list must be ordered to agree with it. A miss returns the negative
        /// bitwise complement of the insertion index.
        /// </summary>
        public static int BinarySearch<T>(this List<T> list, Func<T, int> compare) where T : class
        {
            Func<T, T, int> compareOverride = (a, b) => compare(a);
            return BinarySearch(list, default(T), compareOverride);
        }

        public static int BinarySearch<T>(this List<T> list, T item, Func<T, T, int> compare)
        {
            return list.BinarySearch(item, new ComparisonComparer<T>(compare));
        }

        public class ComparisonComparer<T> : IComparer<T>
        {
            private readonly Comparison<T> comparison;

            public ComparisonComparer(Func<T, T, int> compare)
            {
                if (compare == null)
                    throw new ArgumentNullException("comparison");

                // Adapts the Func into a Comparison delegate through its Invoke method.
                comparison = compare.Invoke;
            }

            ///<summary>Compares two instances.</summary>
            public int Compare(T x, T y)
            {
                return comparison(x, y);
            }
        }
    }
}
