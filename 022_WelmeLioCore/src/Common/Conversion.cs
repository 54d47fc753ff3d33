/*
 * Helpers for converting values between types, either through Convert.ChangeType on IConvertible
 * values or through a TypeDescriptor converter, plus checks for Nullable types.
 */
using System;
using System.ComponentModel;

namespace WelmeLio.Core.Common
{
    public static class Conversion
    {
        public static T Parse<T>(string sourceValue)
            where T : IConvertible
        {
            return (T)Convert.ChangeType(sourceValue, typeof(T));
        }


        public static T Parse<T>(string sourceValue, IFormatProvider provider)
            where T : IConvertible
        {
            return (T)Convert.ChangeType(sourceValue, typeof(T), provider);
        }


        public static T ChangeType<T>(object value)
        {
            return (T)ChangeType(typeof(T), value);
        }


        public static object ChangeType(Type t, object value)
        {
            // Uses whatever converter TypeDescriptor returns for t, including one added through
            // RegisterTypeConverter.
            TypeConverter tc = TypeDescriptor.GetConverter(t);

            return tc.ConvertFrom(value);
        }


        public static void RegisterTypeConverter<T, TC>() where TC : TypeConverter
        {
            // Adds the attribute at run time, so later GetConverter calls for T return a TC
            // converter.
            TypeDescriptor.AddAttributes(typeof(T), new TypeConverterAttribute(typeof(TC)));
        }


        public static object ConvertType(Type typTarget, object objValue)
        {
            if (objValue == null) return null;

            // A value already of the target type is returned as is; otherwise Convert.ChangeType
            // is applied.
            if (objValue.GetType() != typTarget)
            {
                objValue = Convert.ChangeType(objValue, typTarget);
            }

            return objValue;
        }


        public static bool IsNullable(Type typCheck)
        {
            if (typCheck.IsGenericType == false)
                return false;

            return typCheck.GetGenericTypeDefinition() == typeof(Nullable<>);
        }


        public static Type UnderlyingTypeOf(Type typGeneric)
        {
            // Returns the first generic argument, for example int for Nullable<int>; use it after
            // IsNullable confirms the type is generic.
            return typGeneric.GetGenericArguments()[0];
        }
    }
}
