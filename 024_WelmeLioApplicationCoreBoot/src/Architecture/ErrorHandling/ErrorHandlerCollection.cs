/*
 * Holds a list of error handlers behind a single lock and passes each reported exception to every
 * handler in the order they were added. Add allows duplicates, so a handler added twice is called
 * twice. Remove drops only the first matching occurrence.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.ApplicationCore.Boot.Architecture.ErrorHandling
{
    public class ErrorHandlerCollection
    {
        readonly object _syncLock = new object();

        readonly List<IErrorHandler> _lstSinks = new List<IErrorHandler>();

        #region Public Functions

        public void Add(IErrorHandler lsNew)
        {
            lock (_syncLock)
                _lstSinks.Add(lsNew);
        }

        public void Remove(IErrorHandler lsDelete)
        {
            lock (_syncLock)
            {
                if (_lstSinks.Contains(lsDelete))
                    _lstSinks.Remove(lsDelete);
            }
        }

        /// <summary>
        /// Clear all error handlers
        /// </summary>
        public void Clear()
        {
            lock (_syncLock)
                _lstSinks.Clear();
        }

        /// <summary>
        /// Alert Error Handlers
        /// </summary>
        /// <param name="expError"></param>
        public void Process(Exception expError)
        {
            lock (_syncLock)
            {
                for (int lIndex = 0; lIndex < _lstSinks.Count; lIndex++)
                {
                    // Each handler's exception is swallowed so the remaining handlers still run.
                    // The lock is held during the calls, so other threads calling Add, Remove or
                    // Clear wait until all handlers finish.
                    try { _lstSinks[lIndex].ProcessError(expError); }
                    catch
                    {
                    }
                }
            }
        }
        #endregion Public Functions
    }
}
