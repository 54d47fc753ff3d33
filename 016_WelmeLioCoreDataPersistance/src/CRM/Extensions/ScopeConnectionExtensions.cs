/*
 * Provides table-level helpers on a scope connection: listing tables with the dialect's own query,
 * and reading a table's latest change times into a ChangeDTOC. Each helper runs its query inside a
 * scope from EnterUpdate and disposes that scope afterwards.
 */
using WelmeLio.Core.Data.Model.ModelDTO.Composite;
using WelmeLio.Core.Data.CRM.Interface;
using WelmeLio.Core.Data.Macro;
using WelmeLio.Core.Data.Schema.Model;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Persistance.CRM.Extensions
{
	public static class ScopeConnectionExtensions
	{
		public static IEnumerable<TableReference> ListTables(this IScopeConnection scopeConnection)
		{
			// Because ListTables is an iterator, this scope opens only when enumeration starts and
			// closes when enumeration finishes or the enumerator is disposed.
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				string strQuery = scopeConnection.Factory.Dialect.GetListTableQuery();

				foreach (TableReference tableReference in scopeInstance.FetchAll<TableReference>(strQuery))
				{
					yield return tableReference;
				}
			}
		}

		public static ChangeDTOC GetChange(this IScopeConnection scopeConnection, string _strTableName)
		{
			ChangeDTOC changeCursor;

			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				// LastModified considers only rows whose DateDeleted is NULL, while LastDeleted is
				// the newest deletion; an empty table yields one row with both NULL.
				string strQuery =
					@"SELECT
	                            MAX(CASE WHEN DateDeleted IS NULL THEN DateModified ELSE NULL END) AS LastModified,
	                            MAX(DateDeleted) AS LastDeleted
                                FROM "
																	+ _strTableName
																;

				changeCursor =
					scopeInstance
					.FetchSingle<ChangeDTOC>(strQuery)
				;
			}

			return changeCursor;
		}
	}
}
