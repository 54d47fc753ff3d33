/*
 * Internal counterpart of a scope that exposes its ADO.NET connection and transaction, with enter
 * and exit steps.
 */
using System.Data;

namespace WelmeLio.Core.Data.CRM.Interface
{
  internal interface IScopeControl_Int
  {
    IDbConnection Connection { get; }
    IDbTransaction Transaction { get; }

    void ScopeEnter();
    void ScopeExit(bool bRollback);
  }
}
