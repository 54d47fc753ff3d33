/*
 * Contract for a handler that is given an exception to process.
 */
using System;

namespace WelmeLio.ApplicationCore.Common.ErrorHandling
{
    public interface IErrorHandler
    {
        void ProcessError(Exception expError);
    }
}
