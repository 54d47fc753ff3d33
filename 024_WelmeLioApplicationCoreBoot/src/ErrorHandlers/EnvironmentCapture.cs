/*
 * Error handler that renders an ErrorReport for the exception and writes it as HTML to the
 * Environment.htm file under the user log directory "Error Report". The service locator must
 * already hold an IAppEnvironmentService.
 */
using System;
using System.IO;
using WelmeLio.ApplicationCore.Boot.Architecture.ErrorHandling;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.Boot.ErrorHandlers
{
    public class EnvironmentCapture : IErrorHandler
    {
        #region IErrorHandler Implementation

        void IErrorHandler.ProcessError(Exception expError)
        {
            IAppEnvironmentService bootEnvService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

            // The false argument overwrites the file, so only the most recent error report is
            // kept.
            using (StreamWriter swErrorReport = new StreamWriter(bootEnvService.MakeUserLogName("Error Report", "Environment.htm"), false))
            {
                ErrorReport reportError = new ErrorReport(expError);

                swErrorReport.Write(reportError.Report);
            }
        }

        #endregion IErrorHandler Implementation
    }
}
