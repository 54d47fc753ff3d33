/*
 * Reads a DataRow cell by column object, name or index and converts it to a requested type,
 * falling back to a default the caller supplies. The generic forms cast the converted result to T.
 */
using System;
using System.Data;
using System.Globalization;

namespace WelmeLio.Core.Data.Direct.Extensions
{
    public static class DataRowExtensions
    {
        public static Object GetValueAs(this DataRow drSource, DataColumn dataColumn, Type typeReturn, Object objDefault)
        {
            return ConvertTo(drSource[dataColumn],typeReturn,objDefault);
        }

        public static Object GetValueAs(this DataRow drSource, String strColumnName, Type typeReturn, Object objDefault)
        {
            return ConvertTo(drSource[strColumnName], typeReturn, objDefault);
        }

        public static Object GetValueAs(this DataRow drSource, Int32 intColumn, Type typeReturn, Object objDefault)
        {
            return ConvertTo(drSource[intColumn], typeReturn, objDefault);
        }

        public static T GetValue<T>(this DataRow drSource, DataColumn dataColumn, T objDefault)
        {
            return (T)ConvertTo(drSource[dataColumn], typeof(T), objDefault);
        }

        public static T GetValue<T>(this DataRow drSource, String strColumnName, T objDefault)
        {
            return (T)ConvertTo(drSource[strColumnName], typeof(T), objDefault);
        }

        public static T GetValue<T>(this DataRow drSource, Int32 intColumn, T objDefault)
        {
            return (T)ConvertTo(drSource[intColumn], typeof(T), objDefault);
        }

        private static Object ConvertTo(Object objSource, Type typeReturn, Object objDefault)
        {
            // Nullable targets are unwrapped, so T = int? converts to Int32 and is boxed. Any
            // exception from ChangeType is swallowed and the default returned: "12" read as Int32
            // gives 12, but "x" gives objDefault.
            if (objSource != null)
            { try { return Convert.ChangeType(objSource, Nullable.GetUnderlyingType(typeReturn) ?? typeReturn, CultureInfo.InvariantCulture); } catch { } }

            return objDefault;
        }
    }
}
