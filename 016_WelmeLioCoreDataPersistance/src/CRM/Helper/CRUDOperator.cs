/*
 * Builds SQL statements for TItem once, from a table definition parsed out of the type, then runs
 * fetch, insert, update, delete and undelete calls through DTOMacro. The constructor decides
 * soft-delete support from whether TItem implements ITrackDeleteItem. CheckStatements then uses
 * TableToSql and AppendWhere to build the statement strings, adding key and deleted-row filters.
 * Every operation method opens its own scope with EnterUpdate and runs its statements inside it.
 * Methods that write stamp tracking fields first (timestamps, client version) through VersionTrack
 * or VersionDeleteTrack, so those values go out as statement parameters. The FetchUpdate overloads
 * combine lookup, optional creation and insert-or-update in one scope.
 */
using Dapper;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Persistance.Helper;
using WelmeLio.Core.Data.Schema.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Reflection;
using System.Text;

namespace WelmeLio.Core.Data.Persistance.CRM.Helper
{
    public class CRUDOperator<TItem> : ICRUDOperator<TItem>
    {
        /// <summary>
        /// Serves as the guard in CheckStatements: a null value means the statements have not been
        /// built yet.
        /// </summary>
        private string _strTableName;

        private string _strSQLSelect;
        /// <summary>
        /// Select with the key filter, plus the deleted-row exclusion when TItem supports soft
        /// delete.
        /// </summary>
        private string _strSQLSelectSingleExcludeDeleted;
        /// <summary>
        /// Select filtered by key only, so soft-deleted rows are still found.
        /// </summary>
        private string _strSQLSelectSingleIncludeDeleted;
        /// <summary>
        /// Select with only the deleted-row filter for soft-delete types; for other types it has no
        /// WHERE at all.
        /// </summary>
        private string _strSQLSelectListExcludeDeleted;

        private string _strSQLInsert;

        /// <summary>
        /// Filtered by key only, so updates also reach soft-deleted rows.
        /// </summary>
        private string _strSQLUpdateIncludeDeleted;

        /// <summary>
        /// Delete statement with the key filter, plus the deleted-row exclusion for soft-delete
        /// types.
        /// </summary>
        private string _strSQLDeleteExcludeDeleted;
        /// <summary>
        /// Assigned only when SoftDelete is true; otherwise it stays null.
        /// </summary>
        private string _strSQLUnDelete;

        private readonly bool _softDelete;

        internal CRUDOperator(IScopeConnection scopeConnection)
        {
            // Must be set before CheckStatements, which passes it to TableToSql and uses it to
            // pick the filters.
            _softDelete = typeof(ITrackDeleteItem).IsAssignableFrom(typeof(TItem));
            CheckStatements(scopeConnection);
        }

        public string SelectStatement => _strSQLSelect;
        public bool SoftDelete => _softDelete;

        /// <summary>
        /// Soft-deleted rows are excluded. dynParams must supply the parameters the key filter
        /// clause refers to.
        /// </summary>
        public TItem FetchSingle(IScopeConnection scopeConnection, dynamic dynParams)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                return DTOMacro.FetchSingle<TItem>(scope, _strSQLSelectSingleExcludeDeleted, dynParams);
            }
        }
        public IEnumerable<TItem> FetchAll(IScopeConnection scopeConnection)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                return DTOMacro.FetchAll<TItem>(scope, _strSQLSelectListExcludeDeleted);
            }
        }

        /// <summary>
        /// The query text runs as given, with no deleted-row filter added, so the caller writes the
        /// full SQL.
        /// </summary>
        public IEnumerable<TItem> FetchWhere(IScopeConnection scopeConnection, string query, dynamic dynParams)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                return DTOMacro.FetchAll<TItem>(scope, query, dynParams);
            }
        }
        public IEnumerable<TItem> FetchWhere(IScopeConnection scopeConnection, string query)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                return DTOMacro.FetchAll<TItem>(scope, query);
            }
        }

        public void Insert(IScopeConnection scopeConnection, TItem item)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                VersionTrack(item, true);
                DTOMacro.Execute(scope, _strSQLInsert, item);
            }
        }
        /// <summary>
        /// All items share one scope, but each one is stamped and inserted with its own statement.
        /// </summary>
        public void Insert(IScopeConnection scopeConnection, IEnumerable<TItem> enumItems)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                foreach (var item in enumItems)
                {
                    VersionTrack(item, true);
                    DTOMacro.Execute(scope, _strSQLInsert, item);
                }
            }
        }

        /// <summary>
        /// The lookup skips soft-deleted rows, so a deleted match leads to creating and inserting a
        /// new item. The method returns either the existing item or the created one.
        /// </summary>
        public TItem InsertWhere(IScopeConnection scopeConnection, dynamic dynParams, Func<TItem> funcCreate)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                TItem ret = DTOMacro.FetchSingle<TItem>(scope, _strSQLSelectSingleExcludeDeleted, dynParams);
                // For reference types, default(TItem) is null, so this tests for "no row found".
                if (object.Equals(ret, default(TItem)))
                {
                    ret = funcCreate();
                    VersionTrack(ret, true);
                    DTOMacro.Execute(scope, _strSQLInsert, ret);
                }
                return ret;
            }
        }

        public void Update(IScopeConnection scopeConnection, TItem item)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                // Passing false refreshes DateModified without touching DateCreated.
                VersionTrack(item, false);
                DTOMacro.Execute(scope, _strSQLUpdateIncludeDeleted, item);
            }
        }

        /// <summary>
        /// For soft-delete types, dynParams is copied into an ExpandoObject that adds DateDeleted
        /// and DateModified, so the delete statement can bind them. A null dynParams throws at
        /// GetType in that path.
        /// </summary>
        public void DeleteWhere(IScopeConnection scopeConnection, dynamic dynParams)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                if (_softDelete) dynParams = AddDateDeletedParameter(dynParams);
                DTOMacro.Execute(scope, _strSQLDeleteExcludeDeleted, dynParams);
            }
        }
        public void Delete(IScopeConnection scopeConnection, TItem item)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                // The item itself is the parameter object, so the timestamps stamped here are the
                // values bound.
                VersionDeleteTrack(item);
                DTOMacro.Execute(scope, _strSQLDeleteExcludeDeleted, item);
            }
        }

        /// <summary>
        /// Only soft-delete types get an undelete statement. No tracking fields are stamped on the
        /// item here.
        /// </summary>
        public void UnDelete(IScopeConnection scopeConnection, TItem item)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scope, _strSQLUnDelete, item);
            }
        }
        public void UnDeleteWhere(IScopeConnection scopeConnection, dynamic dynParams)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                if (_softDelete) dynParams = AddDateDeletedParameter(dynParams);
                DTOMacro.Execute(scope, _strSQLUnDelete, dynParams);
            }
        }


        /// <summary>
        /// The lookup includes soft-deleted rows. When nothing matches, it returns default without
        /// calling actUpdate or writing anything. With versionTrack false, ClientVersion stays the
        /// same but DateModified is still refreshed.
        /// </summary>
        public TItem FetchUpdate(IScopeConnection scopeConnection, dynamic dynParams, Action<TItem> actUpdate, bool versionTrack = true)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                TItem ret = DTOMacro.FetchSingle<TItem>(scope, _strSQLSelectSingleIncludeDeleted, dynParams);
                if (!object.Equals(ret, default(TItem)))
                {
                    actUpdate(ret);
                    VersionTrack(ret, false, versionTrack);
                    DTOMacro.Execute(scope, _strSQLUpdateIncludeDeleted, ret);
                }
                return ret;
            }
        }

        /// <summary>
        /// When no row matches, funcCreate supplies the item, and newObj switches the write from
        /// update to insert and also stamps DateCreated. If funcCreate returns default, nothing is
        /// executed and default is returned.
        /// </summary>
        public TItem FetchUpdate(IScopeConnection scopeConnection, dynamic dynParams, Func<TItem> funcCreate, Action<TItem> actUpdate, bool versionTrack = true)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                bool newObj = false;
                TItem ret = DTOMacro.FetchSingle<TItem>(scope, _strSQLSelectSingleIncludeDeleted, dynParams);
                if (object.Equals(ret, default(TItem)))
                {
                    ret = funcCreate();
                    newObj = true;
                }
                if (!object.Equals(ret, default(TItem)))
                {
                    actUpdate(ret);
                    VersionTrack(ret, newObj, versionTrack);
                    if (newObj)
                        DTOMacro.Execute(scope, _strSQLInsert, ret);
                    else
                        DTOMacro.Execute(scope, _strSQLUpdateIncludeDeleted, ret);
                }
                return ret;
            }
        }

        /// <summary>
        /// The caller's whereClause goes onto the plain select with no deleted-row filter, and
        /// dynParams must match the parameters that clause uses.
        /// </summary>
        public TItem FetchUpdate(IScopeConnection scopeConnection, string whereClause, dynamic dynParams, Func<TItem> funcCreate, Action<TItem> actUpdate, bool versionTrack = true)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                bool newObj = false;
                string sql = AppendWhere(_strSQLSelect, whereClause);
                TItem ret = DTOMacro.FetchSingle<TItem>(scope, sql, dynParams);
                if (object.Equals(ret, default(TItem)))
                {
                    ret = funcCreate();
                    newObj = true;
                }
                if (!object.Equals(ret, default(TItem)))
                {
                    actUpdate(ret);
                    VersionTrack(ret, newObj, versionTrack);
                    if (newObj)
                        DTOMacro.Execute(scope, _strSQLInsert, ret);
                    else
                        DTOMacro.Execute(scope, _strSQLUpdateIncludeDeleted, ret);
                }
                return ret;
            }
        }

        /// <summary>
        /// funcShouldUpdate is consulted only for an existing row; when it returns false, the
        /// fetched item comes back unchanged and nothing is written. Created items are always
        /// written.
        /// </summary>
        public TItem FetchUpdate(IScopeConnection scopeConnection, dynamic dynParams, Func<TItem> funcCreate, Func<TItem, bool> funcShouldUpdate, Action<TItem> actUpdate, bool versionTrack = true)
        {
            using (var scope = scopeConnection.EnterUpdate())
            {
                bool newObj = false;
                TItem ret = DTOMacro.FetchSingle<TItem>(scope, _strSQLSelectSingleIncludeDeleted, dynParams);
                if (object.Equals(ret, default(TItem)))
                {
                    ret = funcCreate();
                    newObj = true;
                }
                else if (!funcShouldUpdate(ret))
                    return ret;

                if (!object.Equals(ret, default(TItem)))
                {
                    actUpdate(ret);
                    VersionTrack(ret, newObj, versionTrack);
                    if (newObj)
                        DTOMacro.Execute(scope, _strSQLInsert, ret);
                    else
                        DTOMacro.Execute(scope, _strSQLUpdateIncludeDeleted, ret);
                }
                return ret;
            }
        }

        /// <summary>
        /// ClientVersion is incremented only for ISyncItem and only when versionTrack is true, for
        /// example 3 becomes 4. DateModified is set for every ITrackItem regardless of
        /// versionTrack.
        /// </summary>
        private void VersionTrack(TItem item, bool newItem, bool versionTrack = true)
        {
            var trackItem = item as ITrackItem;
            if (versionTrack)
            {
                if (item is ISyncItem syncItem)
                {
                    syncItem.ClientVersion += 1;
                }
            }
            if (trackItem != null)
            {
                trackItem.DateModified = DateTime.Now;
                if (newItem)
                {
                    // Copies DateModified so a new item's two dates are identical.
                    trackItem.DateCreated = trackItem.DateModified.Value;
                }
            }
        }

        /// <summary>
        /// The two fields read DateTime.Now separately, so they can differ by a few ticks.
        /// </summary>
        private void VersionDeleteTrack(TItem item)
        {
            var dItem = item as ITrackDeleteItem;
            var trackItem = item as ITrackItem;
            if (dItem != null)
                dItem.DateDeleted = DateTime.Now;
            if (trackItem != null)
                trackItem.DateModified = DateTime.Now;
        }

        private void UpdateIdentity<TID>(IDbConnection connection, Action<TID> actSetID)
        {
            TID newId = connection.ExecuteScalar<TID>("SELECT @@IDENTITY");
            actSetID(newId);
        }

        /// <summary>
        /// Copies each property TypeDescriptor reports on obj into an ExpandoObject, then sets the
        /// two date entries, overwriting any property already using those names. For example, new {
        /// Id = 5 } becomes Id=5, DateDeleted=now, DateModified=now.
        /// </summary>
        private ExpandoObject AddDateDeletedParameter(object obj)
        {
            IDictionary<string, object> _expando = new ExpandoObject();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(obj.GetType()))
            {
                _expando.Add(property.Name, property.GetValue(obj));
            }
            _expando["DateDeleted"] = DateTime.Now;
            _expando["DateModified"] = DateTime.Now;
            return _expando as ExpandoObject;
        }

        private void CheckStatements(IScopeConnection scopeConnection)
        {
            if (_strTableName == null)
            {
                // Tells TableToSql whether the delete and undelete statements should involve the
                // modification timestamp.
                bool trackItem = typeof(ITrackItem).IsAssignableFrom(typeof(TItem));
                var parser = new DTOParser();
                Table table = parser.GetTableDefinition<TItem>();
                _strTableName = table.Name;
                var tableToSQL = new TableToSql(scopeConnection.Factory, _softDelete);
                string sqlSelect = tableToSQL.SelectStatement(table);

                string sqlInsert = tableToSQL.InsertStatement(table);
                string sqlUpdate = tableToSQL.UpdateStatement(table);
                string sqlDelete = tableToSQL.DeleteStatement(table, trackItem);
                // The false form filters on key only. The true form is used below as the
                // exclude-deleted key filter.
                string sqlParam = tableToSQL.KeyFilterClause(table, false);
                string sqlParamExcludeDeleted;
                if (_softDelete)
                {
                    sqlParamExcludeDeleted = tableToSQL.KeyFilterClause(table, true);
                }
                else
                {
                    sqlParamExcludeDeleted = sqlParam;
                }

                _strSQLSelect = sqlSelect;
                _strSQLSelectSingleExcludeDeleted = AppendWhere(sqlSelect, sqlParamExcludeDeleted);
                _strSQLSelectSingleIncludeDeleted = AppendWhere(sqlSelect, sqlParam);
                // A null clause makes AppendWhere emit the statement without a WHERE.
                _strSQLSelectListExcludeDeleted = AppendWhere(sqlSelect, _softDelete ? tableToSQL.DeletedFilterClause() : null);

                _strSQLInsert = sqlInsert;

                _strSQLUpdateIncludeDeleted = AppendWhere(sqlUpdate, sqlParam);

                _strSQLDeleteExcludeDeleted = AppendWhere(sqlDelete, sqlParamExcludeDeleted);
                // Non-soft-delete types skip this, leaving _strSQLUnDelete null.
                if (SoftDelete)
                    _strSQLUnDelete = AppendWhere(tableToSQL.UnDeleteStatement(table, trackItem), sqlParam);
            }
        }

        private string AppendWhere(string sqlStatement, string filterClause)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(sqlStatement);
            if (!string.IsNullOrEmpty(filterClause))
            {
                sb.AppendLine("WHERE");
                sb.AppendLine(filterClause);
            } 
            return sb.ToString();
        }
    }
}
