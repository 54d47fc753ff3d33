/*
 * Static helpers for converting values between types and for inspecting Nullable<> types.
 */
using System;

namespace WelmeLio.Core.Text.Serialisation.Shared
{
    public static class Conversion
    {
        public static object ConvertType(Type typTarget, object objValue)
        {
            // Null values and values already of exactly typTarget pass through. Anything else goes
            // to Convert.ChangeType, which turns "12" into the int 12 and throws when no
            // conversion exists.
            if (objValue != null && objValue.GetType() != typTarget)
            {
                objValue = Convert.ChangeType(objValue, typTarget);
            }
            return objValue;
        }
        public static bool IsNullable(Type typCheck)
        {
            if (!typCheck.IsGenericType)
            {
                return false;
            }
            return typCheck.GetGenericTypeDefinition() == typeof (Nullable<>);
        }
        public static Type UnderlyingTypeOf(Type typGeneric)
        {
            // Expects a generic type: Nullable<int> gives int. A non-generic type has no generic
            // arguments, so the index throws.
            return typGeneric.GetGenericArguments()[0];
        }
    }
}
