/*
 * Wraps one scope: construction calls ScopeEnter, and Exit or Dispose calls ScopeExit exactly
 * once. Connection and Transaction come from the same scope-control object while the scope is
 * open.
 */
using System;
using System.Data;
using WelmeLio.Core.Data.CRM.Interface;

namespace WelmeLio.Core.Data.Dialect.DataConnection
{
    public class ScopeInstance : IScopeInstance, IDisposable
    {
        private IScopeControl_Int _scopeControl;

        internal ScopeInstance(IScopeControl_Int scopeControl)
        { _scopeControl = scopeControl; _scopeControl.ScopeEnter(); }

        public void Dispose()
        { Exit(false); }

        public void Exit(Boolean bRollback)
        { if (_scopeControl != null) { _scopeControl.ScopeExit(bRollback); _scopeControl = null; } }

        public IDbConnection Connection
        { get { return _scopeControl.Connection; } }

        public IDbTransaction Transaction
        { get { return _scopeControl.Transaction; } }

    }
}
