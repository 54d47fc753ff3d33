/*
 * Wraps the calls to the online product API. Each method locates the environment and license
 * services, fills a request with the local machine ID and product details, and posts it as XML
 * through CallHelper.ExecuteRetry. The call goes to an endpoint URL built from a license and
 * passes RETRY_COUNT and the proxy configuration. Most methods skip the call and return null when
 * they have no license to build the URL from or no full licenses to report; PostError always
 * posts.
 */
#region using statements

using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.Core.Encrypt;
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Core.WEB.Direct.API.Helper;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using System;
using System.Linq;

#endregion

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// Provides service access to the online API.
    /// </summary>
    /// <seealso cref="WelmeLio.ApplicationCore.Boot.Interfaces.IAppOnlineService"/>
    public class AppOnlineService : IAppOnlineService
    {
        #region Constants

        /// <summary>
        /// Retry count handed to every ExecuteRetry call in this class.
        /// </summary>
        private const int RETRY_COUNT = 5;
        #endregion

        #region Fields

        /// <summary>
        /// Always true, and passed to every endpoint URL builder.
        /// </summary>
        private readonly bool _bSecureConnection = true;

        #endregion

        #region Constructors and finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="AppOnlineService"/> class.
        /// </summary>
        public AppOnlineService()
        {
        }

        #endregion

        #region IAppOnlineService implementation

        /// <inheritdoc/>
        public bool SecureConnection
        {
            get
            {
                return _bSecureConnection;
            }
        }

        /// <inheritdoc/>
        public VersionResponse CheckVersion(bool latestVersion)
        {
            // Services are located on each call rather than stored, so every request uses the
            // currently registered services.
            IAppEnvironmentService envService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
            IAppLicenseService msrService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();

            VersionEnquiry verEnquiry;
            VersionResponse verResponse = null;

            var lcsSource = msrService.PrimaryLicense;
            // No primary license means no endpoint URL, so the method returns null without calling
            // out.
            if (lcsSource != null)
            {
                // VersionType is "Latest" when the latest version is requested and "Current"
                // otherwise; the license ID is sent as text.
                verEnquiry = new VersionEnquiry()
                {
                    MachineID = MachineID.Local.ID,
                    ProductCode = msrService.ProductCode,
                    VersionType = latestVersion ? "Latest" : "Current",
                    LicenseID = lcsSource.ID.ToString(),
                    CurrentVersion = envService.ProductVersion
                };

                verResponse = CallHelper.ExecuteRetry<VersionEnquiry, VersionResponse>(
                    new APICallXML(20, envService.ProxyConfig),
                    "POST",
                    lcsSource.MakeProductWEBCallURL("CheckVersion", _bSecureConnection),
                    verEnquiry,
                    RETRY_COUNT);
            }
            return verResponse;
        }

        /// <inheritdoc/>
        public LicenseCheckResponse CheckLicense()
        {
            IAppEnvironmentService envService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
            IAppLicenseService msrService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();

            LicenseCheckRequest lsrRequest;
            LicenseCheckResponse lsrResponse = null;

            // Falls back to the most valid license when there is no primary one. Reading Licenses
            // needs it to be non-null, which the license service provides only when roles are
            // required.
            var lcsSource = msrService.PrimaryLicense ?? msrService.Licenses.MostValid();
            // Only IDs of full licenses are sent; with none the call is skipped and null is
            // returned, which CheckLicensesDirect reports as a failed remote call.
            string[] arrIDs = msrService.Licenses.FullLicenses().Select(lic => lic.ID.ToString()).ToArray();
            if (arrIDs.Length != 0)
            {
                lsrRequest = new LicenseCheckRequest();

                lsrRequest.MachineID = MachineID.Local.ID;
                lsrRequest.ProductCode = msrService.ProductCode;
                lsrRequest.LicenseIDs = arrIDs;
                lsrRequest.CurrentVersion = envService.ProductVersion;

                lsrResponse = CallHelper.ExecuteRetry<LicenseCheckRequest, LicenseCheckResponse>(
                    new APICallXML(20, envService.ProxyConfig),
                    "POST",
                    lcsSource.MakeProductWEBCallURL("LicenseCheck", _bSecureConnection),
                    lsrRequest,
                    RETRY_COUNT);
            }
            return lsrResponse;
        }

        /// <inheritdoc/>
        public LicenseSyncResponse SyncLicense()
        {
            IAppEnvironmentService envService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
            IAppLicenseService msrService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();

            LicenseSyncRequest lsrRequest;
            LicenseSyncResponse lsrResponse = null;

            // Unlike CheckLicense there is no fallback license here, so when full licenses exist
            // the URL needs a primary license.
            var lcsSource = msrService.PrimaryLicense;

            // Sends a certificate built from each full license instead of its ID; no full licenses
            // means no call and a null result.
            string[] arrIDs = msrService.Licenses.FullLicenses().Select(lic => lic.MakeCertificate(true)).ToArray();
            if (arrIDs.Length != 0)
            {
                lsrRequest = new LicenseSyncRequest();

                lsrRequest.MachineID = MachineID.Local.ID;
                // The sync request carries only the machine ID and certificates, without the
                // product code or version.
                lsrRequest.Certificates = arrIDs;

                lsrResponse = CallHelper.ExecuteRetry<LicenseSyncRequest, LicenseSyncResponse>(
                    new APICallXML(20, envService.ProxyConfig),
                    "POST",
                    lcsSource.MakeProductWEBCallURL("LicenseSync", _bSecureConnection),
                    lsrRequest,
                    RETRY_COUNT);
            }
            return lsrResponse;
        }

        /// <inheritdoc/>
        public EvaluationCheckResponse CheckEvaluationLicense()
        {
            IAppEnvironmentService envService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
            IAppLicenseService msrService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();

            EvaluationCheckRequest verEnquiry;
            EvaluationCheckResponse verResponse = null;

            // The evaluation check and fetch post to the same "ProLicenseRequest" endpoint with
            // the same product code and machine ID, differing only in request and response types.
            var lcsSource = msrService.PrimaryLicense;
            if (lcsSource != null)
            {
                verEnquiry = new EvaluationCheckRequest();

                verEnquiry.ProductCode = msrService.ProductCode;
                verEnquiry.MachineID = MachineID.Local.ID;

                verResponse = CallHelper.ExecuteRetry<EvaluationCheckRequest, EvaluationCheckResponse>(
                    new APICallXML(20, envService.ProxyConfig),
                    "POST",
                    lcsSource.MakeProductWEBCallURL("ProLicenseRequest", _bSecureConnection),
                    verEnquiry,
                    RETRY_COUNT);
            }
            return verResponse;
        }

        /// <inheritdoc/>
        public EvaluationFetchResponse FetchEvaluationLicense()
        {
            IAppEnvironmentService envService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
            IAppLicenseService msrService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();

            EvaluationFetchRequest verEnquiry;
            EvaluationFetchResponse verResponse = null;

            var lcsSource = msrService.PrimaryLicense;
            if (lcsSource != null)
            {
                verEnquiry = new EvaluationFetchRequest();

                verEnquiry.ProductCode = msrService.ProductCode;
                verEnquiry.MachineID = MachineID.Local.ID;

                // The URL matches CheckEvaluationLicense; only the request type tells the two
                // apart.
                verResponse = CallHelper.ExecuteRetry<EvaluationFetchRequest, EvaluationFetchResponse>(
                    new APICallXML(20, envService.ProxyConfig),
                    "POST",
                    lcsSource.MakeProductWEBCallURL("ProLicenseRequest", _bSecureConnection),
                    verEnquiry,
                    RETRY_COUNT);
            }
            return verResponse;
        }

        /// <inheritdoc/>
        public ErrorResponse PostError(ErrorHandlers.ErrorReport errorReport, string strReplyEmail, string strAdditionalInfo)
        {
            IAppEnvironmentService envService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
            IAppLicenseService msrService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();

            ErrorPost post;

            // PostError has no license check, so a primary license must exist before it is called.
            var lcsSource = msrService.PrimaryLicense;

            post = new ErrorPost();

            // Product code, license ID, version, reply address and extra text identify the report,
            // and Type is fixed to "Error".
            post.MachineID = MachineID.Local.ID;
            post.ProductCode = msrService.ProductCode;
            post.LicenseID = lcsSource.ID.ToString();
            post.CurrentVersion = envService.ProductVersion;
            post.Type = "Error";
            post.Email = strReplyEmail;
            post.AdditionalInfo = strAdditionalInfo;
            // The error ID hashes the stack trace, or the message when the trace is empty, so
            // repeats of the same failure share an ID.
            post.ErrorID = Identifier.CreateMD5Hash(string.IsNullOrEmpty(errorReport.Error.StackTrace) ? errorReport.Error.Message : errorReport.Error.StackTrace, false);

            // The encoded report body from the error report is sent as is.
            post.Report = errorReport.EncodedReport;

            string url = lcsSource.MakeProductWEBCallURL("PostError", this.SecureConnection);

            // Passes 5000 as the first APICallXML argument, where the other calls pass 20.
            return CallHelper.ExecuteRetry<ErrorPost, ErrorResponse>(
                new APICallXML(5000, envService.ProxyConfig),
                "POST",
                url,
                post,
                RETRY_COUNT);
        }
        #endregion
    }
}
