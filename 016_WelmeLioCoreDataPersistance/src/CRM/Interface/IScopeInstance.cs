/*
 * Public scope handle giving a connection and transaction, exited with a rollback flag.
 */
using System;
using System.Data;

namespace WelmeLio.Core.Data.CRM.Interface
{
  public interface IScopeInstance : IDisposable
  {
    IDbConnection Connection { get; }
    IDbTransaction Transaction { get; }

    void Exit(bool bRollback);
  }
}
