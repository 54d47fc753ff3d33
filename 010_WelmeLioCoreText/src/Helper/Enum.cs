using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.Helper
{
    /// <summary>
    /// Simple Enum helper class for generic Enums
    /// </summary>
    /// <typeparam name="T">The type of the Enum to work with</typeparam>
    public static class Enum<T>
    {
        /// <summary>
        /// Provides an Enums "Parse" function. It will "Start" this (<typeparamref name="T"/>) typed Enum
        /// and parse it for the value provided.
        /// </summary>
        /// <param name="value">The string value (name) of the Enum value</param>
        /// <returns>The parsed Enum</returns>
        public static T Parse(string value)
        {
            // Name matching is case-sensitive; an unknown name or a T that is not an enum makes
            // System.Enum.Parse throw.
            return (T)System.Enum.Parse(typeof(T), value);
        }
        /// <summary>
        /// Provides all the values of the requested Enum. It will "Start" the enum by typed <typeparamref name="T"/> and
        /// get the values from the runtime, casted to the target Enum.
        /// </summary>
        /// <returns>A sequence of the Enums values</returns>
        public static IEnumerable<T> GetValues()
        {
            // A nullable enum such as T? is unwrapped to its enum, so Enum<T?> lists the same
            // values as Enum<T>.
            Type enumType = typeof(T);
            // Can't use type constraints on value types, so have to do check like this
            enumType = Nullable.GetUnderlyingType(enumType) ?? enumType;

            // Each boxed value is cast to T; for T? the unbox to nullable works, and for a
            // non-enum T GetValues throws.
            return System.Enum.GetValues(enumType).Cast<object>().Select(value => (T)value);
        }
        /// <summary>
        /// Provides all the values of the requested Enum as a value list. It will "Start" the enum by typed <typeparamref name="T"/> and
        /// get the values from the runtime, casted to the target Enum.
        /// </summary>
        /// <returns>A sequence of the Enums values</returns>
        public static IList<T> GetValueList()
        {
            // Materialises the sequence once so callers get an indexable, countable list.
            return GetValues().ToList();
        }
        /// <summary>
        /// Provides all the values of the requested Enum prepared as a ListEntry list. It will "Start" the enum by typed <typeparamref name="T"/> and
        /// get the values from the runtime, casted to the target Enum, prepared as ListEntry objects
        /// </summary>
        /// <returns>A sequence of the Enums values as ListEntries</returns>
        public static IEnumerable<ListEntry<T>> GetDisplayList()
        {
            // Lazy; each enumeration creates new ListEntry objects whose names come from the
            // value's ToString.
            return GetValues().Select(value => new ListEntry<T>(value));
        }
        /// <summary>
        /// Provides all the values of the requested Enum prepared as a ListEntry list. It will "Start" the enum by typed <typeparamref name="T"/> and
        /// get the values from the runtime, casted to the target Enum, prepared as ListEntry objects
        /// </summary>
        /// <returns>A sequence of the Enums values as ListEntries</returns>
        public static IEnumerable<ListEntry<T>> GetDisplayList(Func<T, bool> predicate)
        {
            // The predicate filters values before entries are built, so excluded values never get
            // an entry.
            return GetValues().Where(predicate).Select(value => new ListEntry<T>(value));
        }
        /// <summary>
        /// Provides all the values of the requested Enum prepared as a ListEntry list. It will "Start" the enum by typed <typeparamref name="T"/> and
        /// get the values from the runtime, casted to the target Enum, prepared as ListEntry objects
        /// </summary>
        /// <returns>A sequence of the Enums values as ListEntries</returns>
        public static IEnumerable<ListEntry<T>> GetDisplayList(string strNotSelectedName)
        {
            // The first entry has only a name and a default(T) value, which for an enum is its
            // zero value and so equals any real member with value 0.
            yield return new ListEntry<T>(strNotSelectedName);

            foreach (T value in GetValues())
            {
                yield return new ListEntry<T>(value);
            }
        }
    }
}
