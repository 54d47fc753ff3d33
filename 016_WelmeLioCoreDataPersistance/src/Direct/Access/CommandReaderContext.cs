/*
 * Gives typed, null-aware access to the current row of a DbDataReader.
 * CommandExecutor.ExecuteReader advances the reader through NextRow and then yields this same
 * instance to the caller. RowIndex counts rows read, starting at 0 for the first. DBNull cells
 * come back as null, and the overloads that take a default substitute it. GetValueAs and the
 * generic and string getters also convert with the invariant culture, and they fall back to the
 * default when conversion throws.
 */
using System;
using System.Data.Common;
using System.Globalization;

namespace WelmeLio.Core.Data.Persistance.Direct.Access
{
	public class CommandReaderContext
	{
		private readonly DbDataReader _drSource = null;
		/// <summary>
		/// -1 until the first successful Read.
		/// </summary>
		private int _intRow = -1;

		internal CommandReaderContext(DbDataReader daExecute)
		{
			_drSource = daExecute;
		}

		//Meta-Data
		public int RowIndex { get { return _intRow; } }
		public int ColumnCount { get { return _drSource.FieldCount; } }

		public string GetName(int intColumn) { return _drSource.GetName(intColumn); }
		public Type GetDataType(int intColumn) { return _drSource.GetFieldType(intColumn); }
		public int GetOrdinal(string columnName) { return _drSource.GetOrdinal(columnName); }

		//Value Retrieval
		public object GetValue(int intColumn)
		{
			// Maps DBNull to null so callers test only one null form.
			if (_drSource.IsDBNull(intColumn))
				return null;
			else
				return _drSource.GetValue(intColumn);
		}
		public object GetValue(int intColumn, object objNullValue)
		{
			object objReturn = GetValue(intColumn);
			if (objReturn == null)
				return objNullValue;
			else
				return objReturn;
		}

		public object GetValue(string columnName)
		{
			return GetValue(_drSource.GetOrdinal(columnName));
		}
		public object GetValue(string columnName, object objNullValue)
		{
			return GetValue(_drSource.GetOrdinal(columnName), objNullValue);
		}

		/// <summary>
		/// Nullable targets are unwrapped because Convert.ChangeType cannot target
		/// Nullable&lt;T&gt;, so typeof(int?) converts to int. Any conversion exception is
		/// swallowed: "abc" as int returns objNullValue. The invariant culture makes "1.5" parse as
		/// one and a half regardless of thread culture.
		/// </summary>
		public object GetValueAs(int intColumn, Type typeReturn, object objNullValue)
		{
			object objReturn = GetValue(intColumn);
			if (objReturn != null)
			{
				try { return Convert.ChangeType(objReturn, Nullable.GetUnderlyingType(typeReturn) ?? typeReturn, CultureInfo.InvariantCulture); }
				catch (Exception) { }
			}

			return objNullValue;
		}
		public object GetValueAs(int intColumn, Type typeReturn) { return GetValueAs(intColumn, typeReturn, null); }

		public object GetValueAs(string columnName, Type typeReturn, object objNullValue) =>
			GetValueAs(_drSource.GetOrdinal(columnName), typeReturn, objNullValue); 
		public object GetValueAs(string columnName, Type typeReturn) =>
			GetValueAs(_drSource.GetOrdinal(columnName), typeReturn, null); 

		public string GetValueString(int intColumn, string strNullValue) =>
			(string)GetValueAs(intColumn, typeof(string), strNullValue);
		public string GetValueString(string columnName, string strNullValue)
		{
			return (string)GetValueAs(_drSource.GetOrdinal(columnName), typeof(string), strNullValue);
		}
		/// <summary>
		/// A null or unconvertible cell becomes an empty string.
		/// </summary>
		public string GetValueString(string columnName)
		{
			return (string)GetValueAs(_drSource.GetOrdinal(columnName), typeof(string), string.Empty);
		}

		/// <summary>
		/// With T as int and a default of 0, a null cell returns 0.
		/// </summary>
		public T GetValue<T>(int intColumn, T tNullValue) =>
			(T)GetValueAs(intColumn, typeof(T), tNullValue);
		public T GetValue<T>(string columnName, T tNullValue) =>
			(T)GetValueAs(_drSource.GetOrdinal(columnName), typeof(T), tNullValue);

		public int GetValues(object[] aobjBuffer) => _drSource.GetValues(aobjBuffer);

		/// <summary>
		/// Only a successful Read advances RowIndex.
		/// </summary>
		internal bool NextRow()
		{
			if (_drSource.Read())
			{
				_intRow++;
				return true;
			}
			else
				return false;
		}
	}
}
