/*
 * Enters a scope on construction and exits it once on Dispose, never asking for rollback; a second
 * Dispose does nothing because the field is cleared.
 */
using System;
using WelmeLio.Core.Data.CRM.Interface;

namespace WelmeLio.Core.Data.Dialect.DataConnection
{
    public class ScopeLock : IDisposable
    {
        private IScopeControl_Int _scopeControl;

        internal ScopeLock(IScopeControl_Int scopeControl)
        { _scopeControl = scopeControl; _scopeControl.ScopeEnter(); }

        public void Dispose()
        {
            if (_scopeControl != null) { _scopeControl.ScopeExit(false); _scopeControl = null; }
        }
    }
}
