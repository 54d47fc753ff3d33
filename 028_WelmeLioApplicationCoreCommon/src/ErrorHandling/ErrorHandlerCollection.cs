/*
 * Keeps a list of error handlers, guarded by one lock, and passes each reported exception to every
 * handler in the order the handlers were added.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.ApplicationCore.Common.ErrorHandling
{
    public class ErrorHandlerCollection
    {
        public void Add(IErrorHandler lsNew)
        {
            lock (_objLock)
            {
                _lstSinks.Add(lsNew);
            }
        }

        public void Remove(IErrorHandler lsDelete)
        {
            lock (_objLock)
            {
                // Removing a handler that is not in the list does nothing; if the same handler was
                // added twice, only its first occurrence is removed.
                if (_lstSinks.Contains(lsDelete))
                    _lstSinks.Remove(lsDelete);
            }
        }

        public void Clear()
        {
            lock (_objLock)
            {
                _lstSinks.Clear();
            }
        }

        internal void Process(Exception expError)
        {
            // The lock stays held while the handlers run, so Add, Remove and Clear on other
            // threads wait until all handlers have finished.
            lock (_objLock)
            {
                for (int i = 0; i < _lstSinks.Count; i++)
                {
                    // An exception thrown by one handler is discarded, so the handlers after it
                    // still run.
                    try
                    {
                        _lstSinks[i].ProcessError(expError);
                    }
                    catch
                    {
                    }
                }
            }
        }

        readonly object _objLock = new object();

        readonly List<IErrorHandler> _lstSinks = new List<IErrorHandler>();
    }
}
