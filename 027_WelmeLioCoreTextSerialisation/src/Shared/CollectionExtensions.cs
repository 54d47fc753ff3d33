/*
 * Provides casting and iteration helpers over enumerators and enumerables. All of them are lazy,
 * so their work runs only while the result is being enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Text.Serialisation.Shared
{
    public static class CollectionExtensions
    {
        public static IEnumerator<T> Cast<T>(this IEnumerator iterator)
        {
            while (iterator.MoveNext())
            {
                // A hard cast: an item of another type throws InvalidCastException when it is
                // reached.
                yield return (T) iterator.Current;
            }
        }
        public static IEnumerator<TBase> CastUpEnumerator<TBase, TDerived>(this IEnumerator<TDerived> source) where TDerived : TBase
        {
            while (source.MoveNext())
            {
                yield return source.Current;
            }
        }
        public static IEnumerator<TTo> CastAsEnumerator<TFrom, TTo>(this IEnumerator<TFrom> source) where TTo : class
        {
            while (source.MoveNext())
            {
                // Uses as, so an item that is not a TTo becomes null instead of throwing.
                yield return source.Current as TTo;
            }
        }
        public static IEnumerable<TTo> CastAsEnumerable<TFrom, TTo>(this IEnumerable<TFrom> source) where TTo : class
        {
            foreach (TFrom fromItem in source)
            {
                yield return fromItem as TTo;
            }
        }
        public static IEnumerator<TTo> CastAsEnumerator<TFrom, TTo>(this IEnumerable<TFrom> source) where TTo : class
        {
            // This overload calls Enumerable.Cast, so unlike the as-based overloads above, an item
            // that does not match throws when it is reached instead of becoming null.
            return source.Cast<TTo>().GetEnumerator();
        }
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
            {
                // The action runs only as each item is pulled, so if the result is never
                // enumerated the action never runs.
                action(item);
                yield return item;
            }
        }
        public static IEnumerable<TResult> ForEach<T, TResult>(this IEnumerable<T> enumeration, Func<T, TResult> process)
        {
            return enumeration.Select(process);
        }
        public static IEnumerable<TKey> KeysWhere<TKey, TItem>(this Dictionary<TKey, TItem> dictSource, Func<KeyValuePair<TKey, TItem>, bool> funcFilter)
        {
            // Filters the live dictionary lazily, so a caller that removes keys must copy the
            // result first.
            foreach (KeyValuePair<TKey, TItem> item in dictSource.Where(funcFilter))
            {
                yield return item.Key;
            }
        }
    }
}
