/*
 * Extension methods on ExecutionContextCommon that talk to the product web service. Each builds a
 * request tagged with the local machine ID, posts it as XML through APICallXML with the context's
 * proxy settings to a URL the license builds for a named call, and returns the parsed response.
 * CheckVersion, CheckLicense and SyncLicense return null without any call when there is nothing to
 * send: no primary license, or no full licenses. PostError sends whenever it is called. Every URL
 * is built with the secure-connection flag, which the static constructor sets.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Linq;

using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;

using WelmeLio.Internal.Descriptor.API;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;

using WelmeLio.Core.WEB.Direct.API;

using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.ApplicationCore.Boot.Local;

using WelmeLio.Core.Encrypt;

#endregion // Using Directives

namespace WelmeLio.ApplicationCore.Common.Extensions
{
    public static class FeedbackTransport
    {
        #region Cache Variables

        /// <summary>
        /// Set to true by the static constructor and passed to every MakeProductWEBCallURL call
        /// below.
        /// </summary>
        static readonly bool _bSecureConnection;

        #endregion // Cache Variables

        #region Cache Methods

        static FeedbackTransport()
        {
            _bSecureConnection = true;
        }

        #endregion // Cache Methods

        #region Internal Properties

        internal static bool SecureConnection
        { get { return _bSecureConnection; } }

        #endregion // Internal Properties

        #region Public Methods

        /// <summary>
        /// Returns null without calling the service when the context has no primary license;
        /// otherwise it posts the machine, the product, the license ID and the running version.
        /// </summary>
        public static VersionResponse CheckVersion(this ExecutionContextCommon contextForm)
        {
            VersionEnquiry request;
            VersionResponse response = null;

            License licCurrent = contextForm.PrimaryLicense;

            if (licCurrent != null)
            {
                request = new VersionEnquiry();

                request.MachineID = MachineID.Local.ID;
                request.ProductCode = contextForm.ProductCode;
                request.LicenseID = licCurrent.ID.ToString();
                request.CurrentVersion = contextForm.ProductVersion;

                response = new APICallXML(20, contextForm.ProxyConfig)
                    .Execute<VersionEnquiry, VersionResponse>("POST", licCurrent.MakeProductWEBCallURL("CheckVersion", _bSecureConnection), request);
            }

            return response;
        }

        public static LicenseCheckResponse CheckLicense(this ExecutionContextCommon contextForm)
        {
            LicenseCheckRequest request;
            LicenseCheckResponse response = null;
            string[] astrLicenseIDs;
            // Falls back to the most valid of all licenses, but only to build the call URL; the
            // request itself lists the ID of every license that FullLicenses returns.
            License licCurrent = contextForm.PrimaryLicense ?? contextForm.Licenses.MostValid();

            astrLicenseIDs = contextForm.Licenses.FullLicenses()
                .Select(lic => lic.ID.ToString())
                .ToArray();

            // No request is made when there are no full licenses, even if a primary license
            // exists; the caller then gets null.
            if (astrLicenseIDs.Length != 0)
            {
                request = new LicenseCheckRequest();

                request.MachineID = MachineID.Local.ID;
                request.ProductCode = contextForm.ProductCode;
                request.LicenseIDs = astrLicenseIDs;
                request.CurrentVersion = contextForm.ProductVersion;

                response = new APICallXML(20, contextForm.ProxyConfig)
                    .Execute<LicenseCheckRequest, LicenseCheckResponse>("POST", licCurrent.MakeProductWEBCallURL("LicenseCheck", _bSecureConnection), request);
            }
            
            return response;
        }

        public static LicenseSyncResponse SyncLicense(this ExecutionContextCommon contextForm)
        {
            LicenseSyncRequest request;
            LicenseSyncResponse response = null;
            string[] astrCertificates;

            License licCurrent = contextForm.PrimaryLicense;

            // Each full license is sent as the certificate that MakeCertificate(true) produces;
            // unlike the other calls, the request carries no product code or version.
            astrCertificates = contextForm.Licenses.FullLicenses()
                .Select(lic => lic.MakeCertificate(true))
                .ToArray();

            if (astrCertificates.Length != 0)
            {
                request = new LicenseSyncRequest();

                request.MachineID = MachineID.Local.ID;
                request.Certificates = astrCertificates;

                // The URL comes from the primary license only, with no fallback as in
                // CheckLicense.
                response = new APICallXML(20, contextForm.ProxyConfig)
                    .Execute<LicenseSyncRequest, LicenseSyncResponse>("POST", licCurrent.MakeProductWEBCallURL("LicenseSync", _bSecureConnection), request);
            }

            return response;
        }

        /// <summary>
        /// Always posts; licCurrent must not be null, because its ID and call URL are read without
        /// a check.
        /// </summary>
        public static ErrorResponse PostError(this ExecutionContextCommon contextForm,
			License licCurrent, ErrorReport errorReport, string strReplyEmail, string strAdditionalInfo)
        {
            ErrorPost errorPost = new ErrorPost();

            errorPost.MachineID = MachineID.Local.ID;
            errorPost.ProductCode = contextForm.ProductCode;
            errorPost.LicenseID = licCurrent.ID.ToString();
            // The version is read from the process-wide current context, not from contextForm, so
            // the two agree only when contextForm is the current context.
            errorPost.CurrentVersion = ExecutionContextCommon.Current.ProductVersion;

            errorPost.Type = "Error";
            errorPost.Email = strReplyEmail;
            errorPost.AdditionalInfo = strAdditionalInfo;
            // Hashes the stack trace, or the message when there is no stack trace, so repeated
            // failures from the same place share one ErrorID even when their message text differs.
            errorPost.ErrorID = Identifier.CreateMD5Hash(string.IsNullOrEmpty(errorReport.Error.StackTrace) ? errorReport.Error.Message : errorReport.Error.StackTrace, false);
            errorPost.Report = errorReport.EncodedReport;

            string strCallURL = licCurrent.MakeProductWEBCallURL("PostError", _bSecureConnection);

            return new APICallXML(20, contextForm.ProxyConfig)
                .Execute<ErrorPost, ErrorResponse>("POST", strCallURL, errorPost);
        }

        #endregion // Public Methods
    }
}
