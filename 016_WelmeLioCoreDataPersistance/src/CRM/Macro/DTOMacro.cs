/*
 * Wraps Dapper's SqlMapper as extension methods on IScopeInstance, so every query and command runs
 * on the scope's connection and inside its transaction. The static constructor swaps in the SQLite
 * handlers for string, Guid, DateTime and DateTimeOffset. C# runs it once, before the first call
 * to any of these methods, so every mapping done here uses those handlers.
 */
using Dapper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro.TypeHandler;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro
{
	public static class DTOMacro
	{
		static DTOMacro()
		{
			// The built-in map for each type is removed before its handler is added so that Dapper
			// uses the custom handler in place of its own conversion.
			SqlMapper.RemoveTypeMap(typeof(string));
			SqlMapper.AddTypeHandler(new SQLiteStringHandler());

			SqlMapper.RemoveTypeMap(typeof(Guid));
			SqlMapper.AddTypeHandler(new SQLiteGuidHandler());

			SqlMapper.RemoveTypeMap(typeof(DateTime));
			SqlMapper.AddTypeHandler(new SQLiteDateTimeHandler());

			SqlMapper.RemoveTypeMap(typeof(DateTimeOffset));
			SqlMapper.AddTypeHandler(new SQLiteDateTimeOffsetHandler());
		}

		/// <summary>
		/// The query is buffered, so all rows are read before FirstOrDefault takes the first; no
		/// rows gives default(T), which is null for reference types.
		/// </summary>
		public static T FetchSingle<T>(this IScopeInstance scopeInstance, string strQuery)
		{
			return
					Dapper.SqlMapper.Query<T>(scopeInstance.Connection, strQuery, null, scopeInstance.Transaction, true, null, null).FirstOrDefault()
				;
		}

		/// <summary>
		/// Passing a dynamic argument makes the Query call dynamically bound, and extension methods
		/// cannot bind on dynamic, so the cast is needed before FirstOrDefault can be called.
		/// </summary>
		public static T FetchSingle<T>(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
		{
			return
					((IEnumerable<T>)Dapper.SqlMapper.Query<T>(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction)).FirstOrDefault()
				;
		}

		public static IEnumerable<T> FetchAll<T>(this IScopeInstance scopeInstance, string strQuery)
		{
			return
					Dapper.SqlMapper.Query<T>(scopeInstance.Connection, strQuery, null, scopeInstance.Transaction, true, null, null)
				;
		}

		public static IEnumerable<T> FetchAll<T>(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
		{
			return
					Dapper.SqlMapper.Query<T>(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction)
				;
		}

		/// <summary>
		/// With no type argument, each row comes back as a dynamic object whose members are the
		/// result's column names.
		/// </summary>
		public static IEnumerable<dynamic> FetchAll(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
		{
			return
					Dapper.SqlMapper.Query(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction)
				;
		}

		/// <summary>
		/// The affected-row count that Dapper returns is discarded.
		/// </summary>
		public static void Execute(this IScopeInstance scopeInstance, string strQuery)
		{
			Dapper.SqlMapper.Execute(scopeInstance.Connection, strQuery, null, scopeInstance.Transaction);
		}

		public static void Execute(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
		{
			Dapper.SqlMapper.Execute(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction);
		}

		/// <summary>
		/// Returns the first column of the first row, converted to T.
		/// </summary>
		public static T ExecuteScalar<T>(this IScopeInstance scopeInstance, string strQuery)
		{
			return
					Dapper.SqlMapper.ExecuteScalar<T>(scopeInstance.Connection, strQuery, null, scopeInstance.Transaction)
				;
		}

		public static T ExecuteScalar<T>(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
		{
			return
					Dapper.SqlMapper.ExecuteScalar<T>(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction)
				;
		}
	}
}
