using System;
using System.Linq;
using WelmeLio.ApplicationCore.Common;
using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Forms.Tasks;
using WelmeLio.Core.Encrypt;
using WelmeLio.Core.WEB;
using WelmeLio.Core.WEB.Direct;
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;

namespace WelmeLio.ApplicationCore.Forms.Extensions
  {
  /// <summary>
  /// Transportation between local and remote services
  /// </summary>
  public static class FeedbackTransport
    {
    private static readonly bool _bSecureConnection;

    static FeedbackTransport()
      {
      // Passed as the secure flag when every web call URL is built.
      _bSecureConnection = true;
      } // FeedbackTransport

    internal static bool SecureConnection => _bSecureConnection;

    /// <summary>
    /// Starts a background version check task
    /// </summary>
    /// <param name="contextForm">Executing context / pipeline</param>
    /// <param name="actionCallback">Action callback when request completes</param>
    public static void StartVersionCheck(this ExecutionContextForm contextForm, System.Action<VersionResponse> actionCallback)
      {
      // At most one version check runs at a time; a second request while one is running is dropped
      // without notice.
      if (!contextForm.Maintenance.IsTaskRunning<GetOnlineVersion>())
        {
        License licSource = contextForm.PrimaryLicense;
        // Without a primary licence there is no endpoint, so no check is queued.
        if (licSource != null)
          {
          VersionEnquiry versionEnquiry = new VersionEnquiry
            {
            MachineID = MachineID.Local.ID, ProductCode = contextForm.ProductCode, LicenseID = licSource.ID.ToString(), CurrentVersion = contextForm.ProductVersion
            };

          GetOnlineVersion getOnlineVersions = new GetOnlineVersion(licSource.MakeProductWEBCallURL("CheckVersion", _bSecureConnection), contextForm.ProxyConfig, versionEnquiry, actionCallback);
          contextForm.Maintenance.QueueTask(getOnlineVersions);
          } // if
        } // if
      } // StartVersionCheck

    public static bool IsCheckingVersion(this ExecutionContextForm contextForm)  => contextForm.Maintenance.IsTaskRunning<GetOnlineVersion>();

    /// <summary>
    /// Cancels a version check if it is in progress
    /// </summary>
    /// <param name="contextForm">Executing context / pipeline</param>
    public static void CancelVersionCheck(this ExecutionContextForm contextForm) => contextForm.Maintenance.CancelTask<GetOnlineVersion>();

    /// <summary>
    /// Starts a background license check task
    /// </summary>
    /// <param name="contextForm">Executing context / pipeline</param>
    /// <param name="actionCallback">Execution on completed retrieval of new license scheme</param>
    /// <returns>Checking can take place if true</returns>
    public static bool StartLicenseCheck(this ExecutionContextForm contextForm, System.Action<LicenseCheckResponse> actionCallback)
      {
      // A request made while a check is already running returns true, because a check is in
      // progress.
      if (!contextForm.Maintenance.IsTaskRunning<FetchExecutionToken>())
        {
        // If there is no primary licence, the most valid licence supplies the endpoint. If that is
        // also null, the URL call throws.
        License licSource = contextForm.PrimaryLicense ?? contextForm.Licenses.MostValid();
        String[] astrValidLicenses = contextForm.Licenses.FullLicenses().Select(lic => lic.ID.ToString()).ToArray();
        // Returns false only when there are no full licences to send; the server is never
        // contacted then.
        if (astrValidLicenses.Length > 0)
          {
          LicenseCheckRequest licenseCheckRequest = new LicenseCheckRequest
            {
            MachineID = MachineID.Local.ID, ProductCode = contextForm.ProductCode, LicenseIDs = astrValidLicenses, CurrentVersion = contextForm.ProductVersion
            };

          FetchExecutionToken fetchExecutionToken = new FetchExecutionToken(licSource.MakeProductWEBCallURL("LicenseCheck", _bSecureConnection), contextForm.ProxyConfig, licenseCheckRequest, actionCallback);
          contextForm.Maintenance.QueueTask(fetchExecutionToken);
          }
        else
          return (false); // No connection for licensing
        } // if
      return (true);
      } // StartLicenseCheck

    public static bool IsCheckingLicense(this ExecutionContextForm contextForm) => contextForm.Maintenance.IsTaskRunning<FetchExecutionToken>();

    /// <summary>
    /// Cancels a license check if it is in progress
    /// </summary>
    /// <param name="contextForm">Executing context / pipeline</param>
    public static void CancelLicenseCheck(this ExecutionContextForm contextForm) => contextForm.Maintenance.CancelTask<FetchExecutionToken>();

    /// <summary>
    /// Starts a background license synchronization task
    /// </summary>
    /// <param name="contextForm">Executing context / pipeline</param>
    /// <param name="actionCallback">Callback to call with response</param>
    public static void StartLicenseSync(this ExecutionContextForm contextForm, System.Action<LicenseSyncResponse> actionCallback)
      {
      // Dropped without notice if a sync is already running.
      if (!contextForm.Maintenance.IsTaskRunning<SyncLicenses>())
        {
        // Unlike the licence check there is no fallback here, so a null primary licence with full
        // licences present fails at the URL call.
        License licSource = contextForm.PrimaryLicense;
        // Certificates are sent in full, not just their IDs as in the licence check.
        String[] astrValidLicenses = contextForm.Licenses.FullLicenses().Select(lic => lic.MakeCertificate(true)).ToArray();

        if (astrValidLicenses.Length > 0)
          {
          LicenseSyncRequest licenseSyncRequest = new LicenseSyncRequest {MachineID = MachineID.Local.ID, Certificates = astrValidLicenses};
          SyncLicenses       syncLicenses       = new SyncLicenses(licSource.MakeProductWEBCallURL("LicenseSync", _bSecureConnection), contextForm.ProxyConfig, licenseSyncRequest, actionCallback);
          contextForm.Maintenance.QueueTask(syncLicenses);
          } // if
        } // if
      } // StartLicenseSync

    public static bool IsSyncingLicenses(this ExecutionContextForm contextForm) => contextForm.Maintenance.IsTaskRunning<SyncLicenses>();

    /// <summary>
    /// Cancels a license synchronization if it is in progress
    /// </summary>
    /// <param name="contextForm">Executing context / pipeline</param>
    public static void CancelLicenseSync(this ExecutionContextForm contextForm) => contextForm.Maintenance.CancelTask<SyncLicenses>();

    /// <summary>
    /// Starts a background fetch of an evaluation license
    /// </summary>
    /// <param name="contextForm">Executing context / pipeline</param>
    /// <param name="strEmailAddress">Where a renewed license is sent (empty for the automatic fetch)</param>
    /// <param name="actionCallback">Callback to call with response</param>
    public static void StartFetchLicense(this ExecutionContextForm contextForm, String strEmailAddress, System.Action<WelmeLio.Product.Descriptor.Online.FetchLicenseResponse> actionCallback)
      {
      // Dropped without notice if a fetch is already running; without a primary licence there is
      // no endpoint, so no fetch is queued.
      if (!contextForm.Maintenance.IsTaskRunning<FetchLicense>())
        {
        License licSource = contextForm.PrimaryLicense;
        if (licSource != null)
          {
          WelmeLio.Product.Descriptor.Online.FetchLicenseRequest fetchLicenseRequest = new WelmeLio.Product.Descriptor.Online.FetchLicenseRequest
            {
            ProductCode = contextForm.ProductCode, EmailAddress = strEmailAddress, CurrentLicense = licSource.MakeCertificate(true)
            };

          FetchLicense fetchLicense = new FetchLicense(licSource.MakeProductWEBCallURL("FetchLicense", _bSecureConnection), contextForm.ProxyConfig, fetchLicenseRequest, actionCallback);
          contextForm.Maintenance.QueueTask(fetchLicense);
          } // if
        } // if
      } // StartFetchLicense

    public static bool IsFetchingLicense(this ExecutionContextForm contextForm) => contextForm.Maintenance.IsTaskRunning<FetchLicense>();

    /// <summary>
    /// Cancels a license fetch if it is in progress
    /// </summary>
    /// <param name="contextForm">Executing context / pipeline</param>
    public static void CancelFetchLicense(this ExecutionContextForm contextForm) => contextForm.Maintenance.CancelTask<FetchLicense>();

    /// <summary>
    /// Sends an error to the cloud to be tracked
    /// </summary>
    /// <param name="contextForm">The context form</param>
    /// <param name="licCurrent">Currently executing license</param>
    /// <param name="errorReport">The error to send</param>
    /// <param name="strReplyEmail">Where to send responses</param>
    /// <param name="strAdditionalInfo">Any additional information from the user</param>
    public static ErrorResponse PostError(this ExecutionContextForm contextForm, License licCurrent, ErrorReport errorReport, String strReplyEmail, String strAdditionalInfo)
      {
      // Runs synchronously with a 20 second timeout, so the caller waits. licCurrent must not be
      // null.
      ErrorPost errorPost = new ErrorPost
      {
        MachineID = MachineID.Local.ID, ProductCode = contextForm.ProductCode, LicenseID = licCurrent.ID.ToString(), CurrentVersion = ExecutionContextCommon.Current.ProductVersion, Type = "Error", Email = strReplyEmail, AdditionalInfo = strAdditionalInfo,
        ErrorID = Identifier.CreateMD5Hash(String.IsNullOrEmpty(errorReport.Error.StackTrace) ? errorReport.Error.Message : errorReport.Error.StackTrace, false), Report = errorReport.EncodedReport
      };

      String strCallURL = licCurrent.MakeProductWEBCallURL("PostError", _bSecureConnection);

      APICallXML apiCallXML = new APICallXML(20, contextForm.ProxyConfig);
      return (apiCallXML.Execute<ErrorPost, ErrorResponse>("POST", strCallURL, errorPost));
      } // PostError
    } // FeedbackTransport
  } // WelmeLio.ApplicationCore.Forms.Extensions
