/*
 * Runs action on each item of the sequence in enumeration order, enumerating it once.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Extensions.Actions
{
    public static class EnumerableActions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach(T item in enumeration)
                action(item);
        }
    }
}
