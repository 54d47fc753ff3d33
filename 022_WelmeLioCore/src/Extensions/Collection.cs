using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Extensions
{
    /// <summary>
    /// Provides extension methods for enumerable collections
    /// </summary>
    public static class Collection
    {
        /// <summary>
        /// Removes every entry whose value satisfies the predicate; the dictionary is changed in
        /// place.
        /// </summary>
        public static void RemoveByValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Predicate<TValue> predicateFilter)
        {
            // Keys are gathered first and removed in a second pass, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException.
            List<TKey> lstRemove = new List<TKey>();
            foreach (var pair in dictionary)
            {
                if (predicateFilter(pair.Value))
                {
                    lstRemove.Add(pair.Key);
                }
            }
            foreach (var key in lstRemove)
            {
                dictionary.Remove(key);
            }
        }

        /// <summary>
        /// Gets the value of an object from a dictionary by a particular key. If the key is not
        /// found, then provides a default value
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            // A single lookup is made. defaultValue is returned only when the key is absent, so a
            // stored default value is still returned as stored.
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Determines whether an array is null or empty
        /// </summary>
        /// <param name="array">Specific array</param>
        /// <returns>
        ///   <c>True</c>, if the array is null or has no contained components, otherwise <c>False</c>
        /// </returns>
        public static bool IsNullOrEmpty(Array array)
        {
            // This overload is not an extension method and must be called as
            // Collection.IsNullOrEmpty(array).
            return (array == null || array.Length == 0);
        }

        /// <summary>
        /// Determines whether an enumerable collection is null or empty
        /// </summary>
        /// <typeparam name="T">The Type of item contained by the list</typeparam>
        /// <param name="enumerable">Specific list</param>
        /// <returns>
        ///   <c>True</c>, if the list is null or has no contained components, otherwise <c>False</c>
        /// </returns>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            if (enumerable == null)
            {
                return true;
            }

            // A generic collection answers from Count without enumerating.
            if (enumerable is ICollection<T>)
            {
                return ((ICollection<T>)enumerable).Count == 0;
            }
            else
            {
                // Other sequences are enumerated up to their first element, which runs any
                // deferred work up to that point.
                return !(enumerable.Any());
            }
        }

        /// <summary>
        /// Extension method to cast IEnumerator to IEnumerator<T>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="iterator">Extension method thisparam</param>
        /// <returns></returns>
        public static IEnumerator<T> Cast<T>(this IEnumerator iterator)
        {
            // Force laziness
            while (iterator.MoveNext())
            {
                // http://msdn.microsoft.com/en-us/library/9k7k7cf0.aspx yield (C# Reference)s
                yield return (T)iterator.Current;
            }
        }

        /// <summary>
        /// Extension method to cast IEnumerator<TDerived> to IEnumerator<TBase>
        /// </summary>
        /// <typeparam name="TBase"></typeparam>
        /// <typeparam name="TDerived"></typeparam>
        /// <param name="source">Extension method thisparam</param>
        /// <returns></returns>
        public static IEnumerator<TBase> CastUpEnumerator<TBase, TDerived>(this IEnumerator<TDerived> source) where TDerived : TBase
        {
            // Force laziness
            while (source.MoveNext())
            {
                // http://msdn.microsoft.com/en-us/library/9k7k7cf0.aspx yield (C# Reference)s
                yield return source.Current;
            }
        }

        /// <summary>
        /// Extension method to perform an 'as' cast from IEnumerator<TFrom> to IEnumerator<TTo>
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        /// <param name="source">Extension method thisparam</param>
        /// <returns></returns>
        public static IEnumerator<TTo> CastAsEnumerator<TFrom, TTo>(this IEnumerator<TFrom> source) where TTo : class
        {
            // Force laziness
            while (source.MoveNext())
            {
                // http://msdn.microsoft.com/en-us/library/9k7k7cf0.aspx yield (C# Reference)s
                yield return source.Current as TTo;
            }
        }

        /// <summary>
        /// Extension method to perform an 'as' cast from IEnumerable<TFrom> to IEnumerable<TTo>
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IEnumerable<TTo> CastAsEnumerable<TFrom, TTo>(this IEnumerable<TFrom> source) where TTo : class
        {
            // Items that are not TTo become null rather than throwing, so the result always has as
            // many items as the source. The cast runs only when the result is enumerated.
            return source.Select(from => (from as TTo));
        }

        /// <summary>
        /// Extension method to perform a cast from IEnumerable<TFrom> to IEnumerator<TTo>
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IEnumerator<TTo> CastAsEnumerator<TFrom, TTo>(this IEnumerable<TFrom> source) where TTo : class
        {
            // This resolves to Enumerable.Cast. An item that is not TTo throws
            // InvalidCastException when it is reached, instead of yielding null as the 'as'
            // overloads do.
            return source.Cast<TTo>().GetEnumerator();
        }

        /// <summary>
        /// Performs an action with each object in a sequence
        /// </summary>
        /// <param name="enumeration"></param>
        /// <param name="action"></param>
        /// <typeparam name="T">Type of the objects contained in the sequence</typeparam>
        /// <returns></returns>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            // This is a lazy iterator. The action runs only as the result is enumerated, and runs
            // again on each re-enumeration. A null sequence throws on the first MoveNext, not at
            // the call.
            foreach (T item in enumeration)
            {
                action(item);
                yield return item;
            }
        }

        /// <summary>
        /// Performs a process with each object in a sequence, returning the object processed for each item
        /// </summary>
        /// <param name="enumeration">Sequence to process</param>
        /// <param name="process">Function returning object invoked for each object in sequence</param>
        /// <typeparam name="T">Type of the objects contained in the original sequence</typeparam>
        /// <typeparam name="TResult">Type of the objects contained in the resultant sequence</typeparam>
        /// <returns>A resultant sequence of objects compiled from processing each object of the original sequence</returns>
        public static IEnumerable<TResult> ForEach<T, TResult>(this IEnumerable<T> enumeration, Func<T, TResult> process)
        {
            // A null sequence yields a null result rather than an empty one, so callers must check
            // for null.
            if (enumeration == null) return null;
            return enumeration.Select(process);
        }

        /// <summary>
        /// Returns a sequence of keys from a sequence of KeyValuePairs by parsing entries based on a given filtering function
        /// </summary>
        /// <param name="dictSource"></param>
        /// <param name="funcFilter"></param>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TItem"></typeparam>
        /// <returns></returns>
        public static IEnumerable<TKey> KeysWhere<TKey, TItem>(this Dictionary<TKey, TItem> dictSource, Func<KeyValuePair<TKey, TItem>, bool> funcFilter)
        {
            // The filter runs on enumeration. Changing the dictionary before the result is fully
            // enumerated throws InvalidOperationException.
            return dictSource.Where(funcFilter).Select(entry => entry.Key);
        }

        /// <summary>
        /// Generates a sequence by running values from an enumerable sequence through a keyGenerator function to create a Dictionary. If a given
        /// key is found to already exist, a given mergeAction function is executed. 
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="enumSource">The enumerable sequence</param>
        /// <param name="keySelector">Method creating key values for sequence items</param>
        /// <param name="mergeAction">Method called for an item following key generation that yields a key that already exists for 
        /// a previous value</param>
        /// <returns></returns>
        public static Dictionary<TKey, TSource> ToDictionaryMerge<TSource, TKey>(this IEnumerable<TSource> enumSource, Func<TSource,TKey> keySelector, Action<TSource, TSource> mergeAction)
        {
            // The first item for each key is the one stored. A later item with the same key is
            // passed as (new item, stored item), and the stored entry is not replaced. For A(key
            // 1), B(key 1), C(key 2) the result is {1: A, 2: C}, with mergeAction(B, A) called
            // once.
            Dictionary<TKey, TSource> dict = new Dictionary<TKey, TSource>();
            foreach(var item in enumSource)
            {
                TKey key = keySelector(item);
                TSource value;
                if (dict.TryGetValue(key, out value))
                    mergeAction(item, value);
                else
                    dict.Add(key, item);
            }
            return dict;
        }

        /// <summary>
        /// Performs a standard binary search on a given list using a custom comparer function
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TSearch"></typeparam>
        /// <param name="list"></param>
        /// <param name="value"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        public static int BinarySearch<TItem, TSearch>(this IList<TItem> list, TSearch value, Func<TSearch, TItem, int> comparer)
        {
            // The list must already be sorted in the order the comparer defines. The comparer is
            // always called as (search value, list item).
            if (list == null) throw new ArgumentNullException("list");
            if (comparer == null) throw new ArgumentNullException("comparer");

            int lower = 0;
            // For an empty list upper is -1, the loop is skipped and ~0 = -1 is returned.
            int upper = list.Count - 1;

            while (lower <= upper)
            {
                // This form keeps the index in range where lower + upper could overflow int.
                int middle = lower + (upper - lower) / 2;
                int comparisonResult = comparer(value, list[middle]);
                if (comparisonResult < 0)
                    upper = middle - 1;
                else if (comparisonResult > 0)
                    lower = middle + 1;
                else
                    return middle;
            }

            // When there is no match, the bitwise complement of the insertion point is returned,
            // which is always negative. Searching [10, 20, 30] for 25 ends with lower = 2 and
            // returns -3; ~(-3) gives 2, the index at which to insert.
            return ~lower;
        }

        /// <summary>
        /// Performs a standard binary search on a given list using Default comparer
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <param name="list"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int BinarySearch<TItem>(this IList<TItem> list, TItem value)
        {
            // Comparer<TItem>.Default is an IComparer<TItem>, so this call goes through the
            // IComparer overload below.
            return BinarySearch(list, value, Comparer<TItem>.Default);
        }

        /// <summary>
        /// Performs a standard binary search on a given list using a custom comparer
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <param name="list"></param>
        /// <param name="value"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        public static int BinarySearch<TItem>(this IList<TItem> list, TItem value, IComparer<TItem> comparer)
        {
            // The Compare method group is converted to Func<TItem, TItem, int> for the delegate
            // overload.
            return BinarySearch(list, value, comparer.Compare);
        }



    }
}
