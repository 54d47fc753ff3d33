/*
 * Sets up and runs a console application. The constructor attaches a console trace listener.
 * Embedded_Main builds the context, calls ApplicationInitialise and then Execute, and sends any
 * exception to the error handlers. In a finally block it then calls ApplicationClosing, which
 * detaches the listener. Installed systems get data paths under the machine-wide and per-user
 * application data folders. Licence checks call CheckLicense and add the returned execution token.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

using WelmeLio.ApplicationCore.Common;
using WelmeLio.ApplicationCore.Boot.Product.Exceptions;
using WelmeLio.ApplicationCore.Common.Extensions;
using WelmeLio.ApplicationCore.Console.TraceListeners;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;


namespace WelmeLio.ApplicationCore.Console
{
    public class ExecutionContextConsole : ExecutionContextCommon
    {
        private readonly ListenerConsole _tlcOutConsole;
        protected ExecutionContextConsole(string strLicenseRolesRequired)
            : base(strLicenseRolesRequired, false)
        {
            // Registered here and removed in ApplicationClosing, so Trace output reaches the
            // console while the context is open.
            _tlcOutConsole = ListenerConsole.AddListener();
        }

        protected override void InitialisePaths()
        {
            if (IsInstalledSystem() == true)
            {
                /* Establish the paths */
                string strCompanyName = Regex.Replace(CompanyName, "[^A-za-z0-9 ]", String.Empty);
                // Characters outside the class are stripped before the names become folder names.
                // For example, CompanyName "My Co." gives "My Co", so AppDataPath becomes the
                // common application data folder, then My Co, then the stripped product name.
                string strProductName = Regex.Replace(ProductName, "[^A-za-z0-9 ]", String.Empty);

                AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                    + Path.DirectorySeparatorChar
                                    + strCompanyName
                                    + Path.DirectorySeparatorChar
                                    + strProductName;

                // Same layout under the per-user folder, so machine-wide and per-user data stay
                // apart.
                UserDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                                    + Path.DirectorySeparatorChar
                                    + strCompanyName
                                    + Path.DirectorySeparatorChar
                                    + strProductName;
            }
            else base.InitialisePaths();
        }


        protected virtual void ApplicationInitialise()
        {
        }

        protected virtual void Execute()
        {
        }

        protected override void ApplicationClosing()
        {
            // Detached before base closing, so Trace output written during base closing no longer
            // goes to the console.
            ListenerConsole.RemoveListener(_tlcOutConsole);

            base.ApplicationClosing();
        }

        /// <summary>
        /// Casts the shared context; a non-null context of another type throws
        /// InvalidCastException.
        /// </summary>
        public new static ExecutionContextConsole Current => (ExecutionContextConsole)ExecutionContextCommon.Current;

        protected bool LicenseCheckNeeded()
        {
            // A null Licenses counts as no check needed.
            return Licenses?.HaveInvalidLicenses() ?? false;
        }

        protected bool CheckLicenses()
        {
            // Returns true only here or at the end; every failure path throws TokenException, so
            // callers never see false.
            if ((Licenses?.HaveInvalidLicenses() ?? false) == false) return true;

            /* If there are licences to check - try and check them */
            LicenseCheckResponse lcrResponse = this.CheckLicense();
            if (lcrResponse?.StatusCode == "SUCESS")
            {
                    /* Yay its good */
                if (String.IsNullOrWhiteSpace(lcrResponse.ExecutionToken) == false)
                {
                    // A null result from AddCertificate is treated as a rejected token.
                    if (ExecutionTokens.AddCertificate(lcrResponse.ExecutionToken) == null)
                    {
                        throw new TokenException("An invalid token was returned.");
                    }
                }
                else
                {
                    throw new TokenException("No token was returned.");
                }
            }
            else
            {
                /* Didn't get OK - throw an exception */
                throw new TokenException("The remote call failed (please check your Internet connection and try again).");
            }

            /* Check whether the validation works - if it doesn't, exception time */
            if (Licenses?.HaveInvalidLicenses() ?? false)
            {
                // Rechecks after the token is added; the token must make the licences valid or the
                // call fails.
                throw new TokenException("License validation failed.");
            }

            return true;
        }

        public static void Embedded_Main(string[] args)
        {
            ExecutionContextConsole ecxContext = null;

            try
            {
                // If creation throws, ecxContext stays null, so neither the error handlers nor
                // ApplicationClosing run.
                ecxContext = CreateDerivedObject<ExecutionContextConsole>();
                ecxContext.ApplicationInitialise();
                ecxContext.Execute();
            }
            catch (Exception exThrown)
            {
                // Exceptions from ApplicationInitialise or Execute are handled here and not
                // rethrown.
                ecxContext?.ProcessErrorHandlers(exThrown);
            }
            finally
            {
                ecxContext?.ApplicationClosing();
            }
        }

    }
}
