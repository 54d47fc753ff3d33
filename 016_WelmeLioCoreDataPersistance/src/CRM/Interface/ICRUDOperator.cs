/*
 * Declares a generic contract for reading and writing items of one type, where every method takes
 * the IScopeConnection to work through as its first argument. Reads cover one item, all items, or
 * items filtered by a query string with optional parameters. Writes cover single and batch insert,
 * update, delete, undelete, and where-style variants keyed by a parameter object. InsertWhere and
 * the FetchUpdate overloads take delegates that create a missing item or apply changes. Their
 * versionTrack flag defaults to true.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.CRM.Interface
{
  public interface ICRUDOperator<TItem>
  {
    string SelectStatement { get; }

    TItem FetchSingle(IScopeConnection scopeConnection, object dynParams);
    IEnumerable<TItem> FetchAll(IScopeConnection scopeConnection);
    IEnumerable<TItem> FetchWhere(IScopeConnection scopeConnection, string query, object dynParams);
    IEnumerable<TItem> FetchWhere(IScopeConnection scopeConnection, string query);

    void Insert(IScopeConnection scopeConnection, TItem item);
    void Insert(IScopeConnection scopeConnection, IEnumerable<TItem> item);
    TItem InsertWhere(IScopeConnection scopeConnection, object dynParams, Func<TItem> funcCreate);
    void Update(IScopeConnection scopeConnection, TItem item);
    void DeleteWhere(IScopeConnection scopeConnection, object dynParams);
    void Delete(IScopeConnection scopeConnection, TItem item);
    void UnDelete(IScopeConnection scopeConnection, TItem item);
    void UnDeleteWhere(IScopeConnection scopeConnection, object dynParams);

    TItem FetchUpdate(IScopeConnection scopeConnection, object dynParams, Action<TItem> actUpdate, bool versionTrack = true);
    TItem FetchUpdate(IScopeConnection scopeConnection, object dynParams, Func<TItem> funcCreate, Action<TItem> actUpdate,
        bool versionTrack = true);
    TItem FetchUpdate(IScopeConnection scopeConnection, string whereClause, object dynParams, Func<TItem> funcCreate,
        Action<TItem> actUpdate, bool versionTrack = true);
    TItem FetchUpdate(IScopeConnection scopeConnection, object dynParams, Func<TItem> funcCreate,
        Func<TItem, bool> funcShouldUpdate, Action<TItem> actUpdate, bool versionTrack = true);
  }
}
