using System;
using System.Reflection;

namespace WelmeLio.Core.Extensions
{
    /// <summary>
    /// Setters for a field or property found by name, usable on many objects of a type.
    /// </summary>
    public static class LamdaExtensions
    {
        /// <summary>
        /// Sets the (public or private) instance field of that name.
        /// </summary>
        public static Action<T, TProperty> GetFieldSetter<T, TProperty>(string fieldName)
        {
            FieldInfo field = typeof(T).GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new ArgumentException($"'{typeof(T).Name}' has no field '{fieldName}'.", nameof(fieldName));
            return (target, value) => field.SetValue(target, value);
        }

        /// <summary>
        /// Sets the public instance property of that name.
        /// </summary>
        public static Action<T, TProperty> GetPropertySetter<T, TProperty>(string propertyName)
        {
            PropertyInfo property = typeof(T).GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public)
                ?? throw new ArgumentException($"'{typeof(T).Name}' has no property '{propertyName}'.", nameof(propertyName));
            return (target, value) => property.SetValue(target, value);
        }
    }
}
