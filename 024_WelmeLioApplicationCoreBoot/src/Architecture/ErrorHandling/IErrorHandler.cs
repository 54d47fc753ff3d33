/*
 * Contract for one sink that receives exceptions from ErrorHandlerCollection.Process.
 */
using System;

namespace WelmeLio.ApplicationCore.Boot.Architecture.ErrorHandling
{
    public interface IErrorHandler
    {
        void ProcessError(Exception expError);
    }
}
