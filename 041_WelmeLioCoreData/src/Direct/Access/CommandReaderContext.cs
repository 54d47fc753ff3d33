/*
 * Wraps a data reader so callers read the current row through accessors that turn database nulls
 * into defaults and convert types. The owning code advances rows with NextRow, which also keeps a
 * zero-based row counter. Every name-based overload looks up the column with GetOrdinal and
 * forwards to the index-based form. Typed reads all go through GetValueAs, so a database null and
 * a failed conversion both fall back to the caller's null value.
 */
using System;
using System.Data.Common;
using System.Globalization;

namespace WelmeLio.Core.Data.Direct.Access
{
    public class CommandReaderContext
    {
        private readonly DbDataReader _drSource;
        /// <summary>
        /// Starts at -1, so the first successful NextRow makes it 0; it stays -1 until a row is
        /// read.
        /// </summary>
        private Int32 _intRow = -1;

        internal CommandReaderContext(DbDataReader daExecute)
        { _drSource = daExecute; }

        public Int32 RowIndex
        { get { return _intRow; } }

        public Int32 ColumnCount
        { get { return _drSource.FieldCount; } }

        public String GetName(Int32 intColumn)
        { return _drSource.GetName(intColumn); }

        public Type GetDataType(Int32 intColumn)
        { return _drSource.GetFieldType(intColumn); }

        public Int32 GetOrdinal(String columnName)
        { return _drSource.GetOrdinal(columnName); }

        public Object GetValue(Int32 intColumn)
        {
            // Database nulls become C# null so the overloads below can substitute a default with
            // ??.
            if (_drSource.IsDBNull(intColumn)) { return null; }
            return _drSource.GetValue(intColumn);
        }

        public Object GetValue(Int32 intColumn, Object objNullValue)
        {
            Object objReturn = GetValue(intColumn);
            return (objReturn ?? objNullValue);
        }

        public Object GetValue(String columnName)
        { return GetValue(_drSource.GetOrdinal(columnName)); }

        public Object GetValue(String columnName, Object objNullValue)
        { return GetValue(_drSource.GetOrdinal(columnName), objNullValue); }

        public Object GetValueAs(Int32 intColumn, Type typeReturn, Object objNullValue)
        {
            Object objData = GetValue(intColumn);

            // Nullable targets convert to their underlying type, so 42 read as int? becomes a
            // boxed 42. A string "abc" read as Int32 throws inside ChangeType, and the caller's
            // null value is returned instead.
            if (objData != null)
            { try { return Convert.ChangeType(objData, Nullable.GetUnderlyingType(typeReturn) ?? typeReturn, CultureInfo.InvariantCulture); } catch (Exception) { } }

            return objNullValue;
        }

        public Object GetValueAs(Int32 intColumn, Type typeReturn)
        { return GetValueAs(intColumn, typeReturn, null); }

        public Object GetValueAs(String columnName, Type typeReturn, Object objNullValue)
        { return GetValueAs(_drSource.GetOrdinal(columnName), typeReturn, objNullValue); }

        public Object GetValueAs(String columnName, Type typeReturn)
        { return GetValueAs(_drSource.GetOrdinal(columnName), typeReturn, null); }

        public String GetValueString(Int32 intColumn, String strNullValue)
        { return (String)GetValueAs(intColumn, typeof(String), strNullValue); }

        public String GetValueString(String columnName, String strNullValue)
        { return (String)GetValueAs(_drSource.GetOrdinal(columnName), typeof(String), strNullValue); }

        /// <summary>
        /// A missing or unconvertible value gives String.Empty rather than null.
        /// </summary>
        public String GetValueString(String columnName)
        { return (String)GetValueAs(_drSource.GetOrdinal(columnName), typeof(String), String.Empty); }

        public T GetValue<T>(Int32 intColumn, T tNullValue)
        { return (T)GetValueAs(intColumn, typeof(T), tNullValue); }

        public T GetValue<T>(String columnName, T tNullValue)
        { return (T)GetValueAs(_drSource.GetOrdinal(columnName), typeof(T), tNullValue); }

        public Int32 GetValues(Object[] aobjBuffer)
        { return _drSource.GetValues(aobjBuffer); }

        internal Boolean NextRow()
        {
            // Only successful reads are counted, so RowIndex never moves past the last row.
            if (_drSource.Read()) { _intRow++; return true; }
            else { return false; }
        }

    }
}
