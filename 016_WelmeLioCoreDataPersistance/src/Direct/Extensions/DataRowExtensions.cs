/*
 * Reads DataRow cells by column object, name or index and converts them through ConvertTo.
 * ConvertTo unwraps Nullable targets, uses the invariant culture, and returns the caller's default
 * when the cell is null or conversion throws.
 */
using System;
using System.Data;
using System.Globalization;

namespace WelmeLio.Core.Data.Persistance.Direct.Extensions
{
	public static class DataRowExtensions
	{
		public static object GetValueAs(this DataRow drSource, DataColumn dataColumn, Type typeReturn, object objDefault) =>
			ConvertTo(drSource[dataColumn], typeReturn, objDefault);
		public static object GetValueAs(this DataRow drSource, string strColumnName, Type typeReturn, object objDefault) =>
			ConvertTo(drSource[strColumnName], typeReturn, objDefault);
		public static object GetValueAs(this DataRow drSource, int intColumn, Type typeReturn, object objDefault) =>
			ConvertTo(drSource[intColumn], typeReturn, objDefault);

		public static T GetValue<T>(this DataRow drSource, DataColumn dataColumn, T objDefault) =>
			(T)ConvertTo(drSource[dataColumn], typeof(T), objDefault);
		public static T GetValue<T>(this DataRow drSource, string strColumnName, T objDefault) =>
			(T)ConvertTo(drSource[strColumnName], typeof(T), objDefault);
		public static T GetValue<T>(this DataRow drSource, int intColumn, T objDefault) =>
			(T)ConvertTo(drSource[intColumn], typeof(T), objDefault);

		/// <summary>
		/// DataRow cells hold DBNull.Value rather than null, so they pass the null check, and the
		/// default comes back only if Convert.ChangeType throws for them. Example: "12" as int
		/// gives 12, while "x" gives objDefault.
		/// </summary>
		private static object ConvertTo(object objSource, Type typeReturn, object objDefault)
		{
			if (objSource != null)
			{
				try { return Convert.ChangeType(objSource, Nullable.GetUnderlyingType(typeReturn) ?? typeReturn, CultureInfo.InvariantCulture); }
				catch { }
			}

			return objDefault;
		}
	}
}
