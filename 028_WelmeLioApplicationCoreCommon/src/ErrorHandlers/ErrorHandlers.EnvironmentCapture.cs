/*
 * Writes the full error report for an exception to an Environment.htm file at the error report
 * location, overwriting any earlier copy, as one of the handlers an ErrorHandlerCollection can
 * run.
 */
using System;
using System.IO;

using WelmeLio.ApplicationCore.Common.ErrorHandling;

namespace WelmeLio.ApplicationCore.Common.ErrorHandlers
{
    public class EnvironmentCapture : IErrorHandler
    {
        void IErrorHandler.ProcessError(Exception expError)
        {
            StreamWriter sw;

            using (sw = new StreamWriter(ExecutionContextCommon.Current.MakeErrorReportLocation("Environment.htm"), false))
            {
                ErrorReport reportError = new ErrorReport(expError);

                sw.Write(reportError.Report);
            }
        }
    }
}
