/*
 * Generic CRUD helper that derives parameterised SQL for the table mapped from TItem once, in the
 * constructor, and runs it through DTOMacro. Soft-delete support is decided by whether TItem
 * implements ITrackDeleteItem, and that choice shapes which key filters and statements
 * CheckStatements builds. Every data method opens its own scope with EnterUpdate, runs its
 * statements inside it and disposes it before returning. Inserts, updates and deletes on a whole
 * item first stamp its tracking fields (ClientVersion, DateModified, DateCreated, DateDeleted).
 * The FetchUpdate overloads read a row, let the caller mutate or create it, then insert or update
 * within that same scope.
 */
using Dapper;
using WelmeLio.Core.Data.CRM.Interface;
using WelmeLio.Core.Data.Helper;
using WelmeLio.Core.Data.Macro;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using WelmeLio.Core.Data.Schema.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Text;

namespace WelmeLio.Core.Data.CRM.Helper
{
    public class CRUDOperator<TItem> : ICRUDOperator<TItem>
    {
        /// <summary>
        /// Doubles as the "statements already built" marker checked in CheckStatements; it is set
        /// together with all the statement strings.
        /// </summary>
        private string _strTableName = null;
        private string _strSQLSelect = null;
        /// <summary>
        /// "ExcludeDeleted" statements carry the key filter plus the not-deleted condition;
        /// "IncludeDeleted" ones carry the bare key filter. Without soft delete, both use the same
        /// filter.
        /// </summary>
        private string _strSQLSelectSingleExcludeDeleted = null;
        private string _strSQLSelectSingleIncludeDeleted = null;
        private string _strSQLSelectListExcludeDeleted = null;
        private string _strSQLInsert = null;
        private string _strSQLUpdateIncludeDeleted = null;
        private string _strSQLDeleteExcludeDeleted = null;
        /// <summary>
        /// Left null when TItem does not implement ITrackDeleteItem, since CheckStatements only
        /// builds it for soft-delete types.
        /// </summary>
        private string _strSQLUnDelete = null;
        private readonly bool _softDelete = false;

        internal CRUDOperator(IScopeConnection scopeConnection)
        {
            // This has to run before CheckStatements, which passes _softDelete to TableToSql and
            // uses it to pick the filters.
            _softDelete = typeof(ITrackDeleteItem).IsAssignableFrom(typeof(TItem));

            CheckStatements(scopeConnection);
        }

        /// <summary>
        /// The plain table select with no WHERE clause, neither key nor deleted filter applied.
        /// </summary>
        public string SelectStatement
        {
            get { return _strSQLSelect; }
        }

        public bool SoftDelete
        {
            get { return _softDelete; }
        }

        /// <summary>
        /// Uses the exclude-deleted key filter, so a soft-deleted row that matches the key comes
        /// back as default(TItem).
        /// </summary>
        public TItem FetchSingle(IScopeConnection scopeConnection, dynamic dynParams)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
                return DTOMacro.FetchSingle<TItem>(instance, _strSQLSelectSingleExcludeDeleted, dynParams);
        }

        /// <summary>
        /// Soft-deleted rows are left out only when SoftDelete is true; otherwise every row is
        /// returned.
        /// </summary>
        public IEnumerable<TItem> FetchAll(IScopeConnection scopeConnection)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
                return DTOMacro.FetchAll<TItem>(instance, _strSQLSelectListExcludeDeleted);
        }

        /// <summary>
        /// The caller's query runs as given, with no deleted filter added.
        /// </summary>
        public IEnumerable<TItem> FetchWhere(IScopeConnection scopeConnection, string query, dynamic dynParams)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
                return DTOMacro.FetchAll<TItem>(instance, query, dynParams);
        }

        public IEnumerable<TItem> FetchWhere(IScopeConnection scopeConnection, string query)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
                return DTOMacro.FetchAll<TItem>(instance, query);
        }

        public void Insert(IScopeConnection scopeConnection, TItem item)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                VersionTrack(item, newItem: true);

                DTOMacro.Execute(instance, _strSQLInsert, item);
            }
        }

        /// <summary>
        /// All items go through one scope; each is stamped and inserted separately, in enumeration
        /// order.
        /// </summary>
        public void Insert(IScopeConnection scopeConnection, IEnumerable<TItem> enumItems)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                foreach (var item in enumItems)
                {
                    VersionTrack(item, newItem: true);

                    DTOMacro.Execute(instance, _strSQLInsert, item);
                }
            }
        }

        /// <summary>
        /// Returns the existing row if one matches the key, otherwise the item from funcCreate
        /// after inserting it. A soft-deleted match counts as missing here, so funcCreate is
        /// called.
        /// </summary>
        public TItem InsertWhere(IScopeConnection scopeConnection, dynamic dynParams, Func<TItem> funcCreate)
        {
            TItem value = default(TItem);

            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                value = DTOMacro.FetchSingle<TItem>(instance, _strSQLSelectSingleExcludeDeleted, dynParams);

                // For reference types this is a null check on the fetch result.
                if (object.Equals(value, default(TItem)))
                {
                    value = funcCreate();

                    VersionTrack(value, newItem: true);

                    DTOMacro.Execute(instance, _strSQLInsert, value);
                }
            }

            return value;
        }

        /// <summary>
        /// The update uses the include-deleted key filter, so soft-deleted rows can still be
        /// updated.
        /// </summary>
        public void Update(IScopeConnection scopeConnection, TItem item)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                VersionTrack(item, newItem: false);

                DTOMacro.Execute(instance, _strSQLUpdateIncludeDeleted, item);
            }
        }

        /// <summary>
        /// For soft-delete types, dynParams is replaced by a copy that also carries DateDeleted and
        /// DateModified, so the statement can bind those values. The deleted filter means rows that
        /// are already deleted are not touched again.
        /// </summary>
        public void DeleteWhere(IScopeConnection scopeConnection, dynamic dynParams)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                if (_softDelete)
                    dynParams = AddDateDeletedParameter(dynParams);

                DTOMacro.Execute(instance, _strSQLDeleteExcludeDeleted, dynParams);
            }
        }

        /// <summary>
        /// Here the timestamps are written onto the item itself, which is also the parameter object
        /// for the delete.
        /// </summary>
        public void Delete(IScopeConnection scopeConnection, TItem item)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                VersionDeleteTrack(item);

                DTOMacro.Execute(instance, _strSQLDeleteExcludeDeleted, item);
            }
        }

        /// <summary>
        /// No tracking fields are stamped; the statement matches by key regardless of deleted
        /// state.
        /// </summary>
        public void UnDelete(IScopeConnection scopeConnection, TItem item)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
                DTOMacro.Execute(instance, _strSQLUnDelete, item);
        }

        public void UnDeleteWhere(IScopeConnection scopeConnection, dynamic dynParams)
        {
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                // The undelete statement is also given DateDeleted and DateModified parameters.
                if (_softDelete)
                    dynParams = AddDateDeletedParameter(dynParams);

                DTOMacro.Execute(instance, _strSQLUnDelete, dynParams);
            }
        }

        /// <summary>
        /// Reads including soft-deleted rows. If nothing matches, default(TItem) is returned and
        /// nothing is written. Passing versionTrack false skips only the ClientVersion increment;
        /// DateModified is still stamped.
        /// </summary>
        public TItem FetchUpdate(IScopeConnection scopeConnection, dynamic dynParams, Action<TItem> actUpdate, bool versionTrack = true)
        {
            TItem value = default(TItem);
            
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                value = DTOMacro.FetchSingle<TItem>(instance, _strSQLSelectSingleIncludeDeleted, dynParams);

                if (!object.Equals(value, default(TItem)))
                {
                    actUpdate(value);

                    VersionTrack(value, newItem: false, versionTrack: versionTrack);

                    DTOMacro.Execute(instance, _strSQLUpdateIncludeDeleted, value);
                }
            }
            
            return value;
        }

        /// <summary>
        /// Upsert: a missing row is replaced by funcCreate's result, and actUpdate runs on both new
        /// and existing items. blnInsert chooses insert over update and also makes VersionTrack set
        /// DateCreated. If funcCreate returns default, nothing is executed and default is returned.
        /// </summary>
        public TItem FetchUpdate(IScopeConnection scopeConnection, dynamic dynParams, Func<TItem> funcCreate, Action<TItem> actUpdate, bool versionTrack = true)
        {
            TItem value = default(TItem);
            
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                bool blnInsert = false;
                value = DTOMacro.FetchSingle<TItem>(instance, _strSQLSelectSingleIncludeDeleted, dynParams);

                if (object.Equals(value, default(TItem)))
                {
                    value = funcCreate();
                    blnInsert = true;
                }

                if (!object.Equals(value, default(TItem)))
                {
                    actUpdate(value);

                    VersionTrack(value, blnInsert, versionTrack);

                    if (blnInsert)
                        DTOMacro.Execute(instance, _strSQLInsert, value);
                    else
                        DTOMacro.Execute(instance, _strSQLUpdateIncludeDeleted, value);
                }
            }
            
            return value;
        }

        /// <summary>
        /// whereClause is appended to the unfiltered select, so whether soft-deleted rows can match
        /// depends entirely on the caller's clause.
        /// </summary>
        public TItem FetchUpdate(IScopeConnection scopeConnection, string whereClause, dynamic dynParams, Func<TItem> funcCreate, Action<TItem> actUpdate, bool versionTrack = true)
        {
            TItem value = default(TItem);
            
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                bool blnInsert = false;
                string strSQLSelect = AppendWhere(_strSQLSelect, whereClause);

                value = DTOMacro.FetchSingle<TItem>(instance, strSQLSelect, dynParams);

                if (object.Equals(value, default(TItem)))
                {
                    value = funcCreate();
                    blnInsert = true;
                }

                if (!object.Equals(value, default(TItem)))
                {
                    actUpdate(value);

                    VersionTrack(value, blnInsert, versionTrack);

                    if (blnInsert)
                        DTOMacro.Execute(instance, _strSQLInsert, value);
                    else
                        DTOMacro.Execute(instance, _strSQLUpdateIncludeDeleted, value);
                }
            }

            return value;
        }

        /// <summary>
        /// funcShouldUpdate is consulted only for an existing row; returning false hands back the
        /// fetched value with no write and no stamping. Newly created items always proceed.
        /// </summary>
        public TItem FetchUpdate(IScopeConnection scopeConnection, dynamic dynParams, Func<TItem> funcCreate, Func<TItem, bool> funcShouldUpdate, Action<TItem> actUpdate, bool versionTrack = true)
        {
            TItem value = default(TItem);
            
            using (IScopeInstance instance = scopeConnection.EnterUpdate())
            {
                bool blnInsert = false;
                value = DTOMacro.FetchSingle<TItem>(instance, _strSQLSelectSingleIncludeDeleted, dynParams);

                if (object.Equals(value, default(TItem)))
                {
                    value = funcCreate();
                    blnInsert = true;
                }
                else if (!funcShouldUpdate(value))
                    return value;

                if (!object.Equals(value, default(TItem)))
                {
                    actUpdate(value);

                    VersionTrack(value, blnInsert, versionTrack);

                    if (blnInsert)
                        DTOMacro.Execute(instance, _strSQLInsert, value);
                    else
                        DTOMacro.Execute(instance, _strSQLUpdateIncludeDeleted, value);
                }
            }

            return value;
        }

        /// <summary>
        /// ISyncItem items get ClientVersion bumped, for example from 3 to 4, unless versionTrack
        /// is false. ITrackItem items get DateModified set to local time. New items also get
        /// DateCreated set to that same value, so both dates match exactly.
        /// </summary>
        private void VersionTrack(TItem item, bool newItem, bool versionTrack = true)
        {
            var trackItem = item as ITrackItem;

            if (versionTrack)
            {
                var syncItem = item as ISyncItem;

                if (syncItem != null)
                    syncItem.ClientVersion++;
            }

            if (trackItem != null)
            {
                trackItem.DateModified = DateTime.Now;

                if (newItem)
                    trackItem.DateCreated = trackItem.DateModified.Value;
            }
        }

        /// <summary>
        /// DateTime.Now is read separately for each field, so DateDeleted and DateModified may
        /// differ by a tick.
        /// </summary>
        private void VersionDeleteTrack(TItem item)
        {
            var trackDeleteItem = item as ITrackDeleteItem;
            var trackItem = item as ITrackItem;

            if (trackDeleteItem != null) trackDeleteItem.DateDeleted = DateTime.Now;
            if (trackItem != null) trackItem.DateModified = DateTime.Now;
        }

        private void UpdateIdentity<TID>(IDbConnection connection, Action<TID> actSetID)
        {
            TID value = connection.ExecuteScalar<TID>("SELECT @@IDENTITY");

            actSetID(value);
        }

        /// <summary>
        /// Copies every property TypeDescriptor reports on obj's type into an ExpandoObject, then
        /// sets DateDeleted and DateModified. The indexer is used for those two, so a same-named
        /// property on obj is overwritten instead of causing a duplicate-key exception.
        /// </summary>
        private ExpandoObject AddDateDeletedParameter(dynamic obj)
        {
            IDictionary<string, object> objExpando = new ExpandoObject();

            foreach (PropertyDescriptor propDesc in TypeDescriptor.GetProperties(obj.GetType()))
            {
                objExpando.Add(propDesc.Name, propDesc.GetValue(obj));
            }

            objExpando["DateDeleted"] = DateTime.Now;
            objExpando["DateModified"] = DateTime.Now;

            return objExpando as ExpandoObject;
        }

        /// <summary>
        /// Builds each statement string once; the null check on _strTableName skips the work when
        /// they already exist.
        /// </summary>
        private void CheckStatements(IScopeConnection scopeConnection)
        {
            if (_strTableName == null)
            {
                DTOParser objParser = new DTOParser();
                TableToSql objTableToSql = new TableToSql(scopeConnection.Factory, _softDelete);
                // Tells TableToSql whether TItem carries ITrackItem's modification date when
                // building the delete and undelete statements.
                bool blnIsTrackTime = typeof(ITrackItem).IsAssignableFrom(typeof(TItem));
                Table objTable = objParser.GetTableDefinition<TItem>();
                _strTableName = objTable.Name;

                string strSQLSelect = objTableToSql.SelectStatement(objTable);
                string strSQLInsert = objTableToSql.InsertStatement(objTable);
                string strSQLUpdate = objTableToSql.UpdateStatement(objTable);
                string strSQLDelete = objTableToSql.DeleteStatement(objTable, blnIsTrackTime);
                string strSQLKeyFilterIncludeDeleted = objTableToSql.KeyFilterClause(objTable, false);
                string strSQLKeyFilterExcludeDeleted = null;

                // Only soft-delete types get a separate filter that also excludes deleted rows.
                if (_softDelete)
                    strSQLKeyFilterExcludeDeleted = objTableToSql.KeyFilterClause(objTable, true);
                else
                    strSQLKeyFilterExcludeDeleted = strSQLKeyFilterIncludeDeleted;
                
                _strSQLSelect = strSQLSelect;
                _strSQLSelectSingleExcludeDeleted = AppendWhere(strSQLSelect, strSQLKeyFilterExcludeDeleted);
                _strSQLSelectSingleIncludeDeleted = AppendWhere(strSQLSelect, strSQLKeyFilterIncludeDeleted);
                // For non-soft-delete types the filter is null, so AppendWhere adds no WHERE and
                // the list select returns every row.
                _strSQLSelectListExcludeDeleted = AppendWhere(strSQLSelect, (_softDelete ? objTableToSql.DeletedFilterClause() : null));
                _strSQLInsert = strSQLInsert;
                _strSQLUpdateIncludeDeleted = AppendWhere(strSQLUpdate, strSQLKeyFilterIncludeDeleted);
                // The key filter excludes deleted rows, so deleting an already soft-deleted row
                // matches nothing.
                _strSQLDeleteExcludeDeleted = AppendWhere(strSQLDelete, strSQLKeyFilterExcludeDeleted);

                if (_softDelete)
                {
                    // Undelete matches by key including deleted rows, because its target rows are
                    // the deleted ones.
                    string strSQLUnDelete = objTableToSql.UnDeleteStatement(objTable, blnIsTrackTime);

                    _strSQLUnDelete = AppendWhere(strSQLUnDelete, strSQLKeyFilterIncludeDeleted);
                }
            }
        }

        private string AppendWhere(string sqlStatement, string filterClause)
        {
            StringBuilder objStringBuilder = new StringBuilder();
            objStringBuilder.AppendLine(sqlStatement);

            if (!string.IsNullOrEmpty(filterClause))
            {
                objStringBuilder.AppendLine("WHERE");
                objStringBuilder.AppendLine(filterClause);
            }

            return objStringBuilder.ToString();
        }
    }
}
