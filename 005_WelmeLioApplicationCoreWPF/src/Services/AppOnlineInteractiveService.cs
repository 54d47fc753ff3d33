/*
 * Starts, watches and cancels the application's background online calls for version checks,
 * installer downloads, license checks, license sync and evaluation licenses, and runs the
 * automatic new-version check. Each Start method finds the license and environment services,
 * builds a request, and gives it to Messenger with a factory for the task object and the caller's
 * completion callback. Messenger tracks running work by the task's type, so the Is and Cancel
 * methods pass the same generic type that the matching Start method uses. NewVersionStartCheck
 * gates the automatic check with a 30-minute in-memory throttle and a day gap stored in settings,
 * and ProcessOnlineVersion moves the reply onto the WPF dispatcher, where it is compared and
 * stored.
 */
using WelmeLio.ApplicationCore.Boot.Product;
using WelmeLio.ApplicationCore.Boot.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEB.Action;
using System;
using System.Linq;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.Messages;
using WelmeLio.ApplicationCore.Boot.Local;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.WEB.Direct.API.Model;

namespace WelmeLio.ApplicationCore.WPF.Services
{
    /// <summary>
    /// Gets Messenger and SecureConnection from AppOnlineService. The version-check state in the
    /// fields at the end of the class belongs to one instance, so the automatic throttle only holds
    /// while the same object is reused.
    /// </summary>
    public class AppOnlineInteractiveService
        : AppOnlineService
        , IAppOnlineInteractiveService
    {
        #region Constructors

        public AppOnlineInteractiveService()
        {
            // The field is readonly, so this constructor is the only place it is set. While it is
            // false, the debug branches in NewVersionStartCheck and Sync_ProcessOnlineVersion are
            // not taken.
            _bDebugVersionCheck = false;
        }

        #endregion

        #region Public Methods

        #region Version Check

        /// <summary>
        /// Checks for a new version of the application on an independent thread.
        /// </summary>
        /// <param name="latestVersion">True if we're to ignore the release stage and simply take the latest available version.</param>
        /// <param name="actComplete">The return call for when the version check is done.</param>
        /// <returns>A ITracker that allows for the caller to track the progress of the check, or NULL if one is already happening.</returns>
        public ITracker<VersionResponse> StartVersionCheck(bool latestVersion, Action<ITracker<VersionResponse>> actComplete)
        {
            // Stays null when a check of this type is already running or no transport license
            // exists, which is the null result the summary describes.
            ITracker<VersionResponse> tracker = null;

            // The lock is the task type AsyncOnlineAction<VersionEnquiry, VersionResponse>, which
            // IsCheckingVersion and CancelVersionCheck also use. A diagnosis runs under a
            // different type and does not block this check.
            if ( Messenger.IsTaskRunning(typeof(AsyncOnlineAction<VersionEnquiry, VersionResponse>)) == false )
            {
                var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
                var environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
                var licTransport = licenseService.TransportLicense;

                // With no transport license there is no base from which to build the call URL, so
                // no request is sent and null is returned.
                if ( licTransport != null )
                {
                    // VersionType is "Latest" when latestVersion is true and "Current" otherwise.
                    // The server decides what those strings mean.
                    VersionEnquiry versionEnquiry = new VersionEnquiry
                    {
                        MachineID = MachineID.Local.ID,
                        ProductCode = licenseService.ProductCode,
                        VersionType = ( latestVersion ? "Latest" : "Current" ),
                        LicenseID = licTransport.ID.ToString(),
                        CurrentVersion = environmentService.ProductVersion
                    };

                    // The lambda captures licTransport and environmentService, so the URL and
                    // proxy are read when Messenger calls the factory, not at this line.
                    tracker = Messenger.Start
                        (versionEnquiry
                         , () => new AsyncOnlineAction<VersionEnquiry, VersionResponse>
                                    (licTransport.MakeProductWEBCallURL("CheckVersion", SecureConnection), environmentService.ProxyConfig)
                         , actComplete
                        );
                }
            }

            return tracker;
        }

        /// <summary>
        /// Diagnoses the version check call on an independent thread.
        /// </summary>
        /// <param name="latestVersion">True if we're to ignore the release stage and simply take the latest available version.</param>
        /// <param name="actComplete">The return call for when the diagnosis is done.</param>
        /// <returns>A ITracker that allows for the caller to track the progress of the diagnosis, or NULL if one is already happening.</returns>
        public ITracker<DiagnosticResponse> StartVersionCheckDiagnosis(bool latestVersion, Action<ITracker<DiagnosticResponse>> actComplete)
        {
            ITracker<DiagnosticResponse> tracker = null;

            // Guarded by AsyncOnlineDiagnose<VersionEnquiry>, so a diagnosis can run at the same
            // time as a real version check. IsCheckingVersion and CancelVersionCheck do not see or
            // stop it.
            if ( Messenger.IsTaskRunning(typeof(AsyncOnlineDiagnose<VersionEnquiry>)) == false )
            {
                var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
                var environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
                var licTransport = licenseService.TransportLicense;

                if ( licTransport != null )
                {
                    // Builds the same enquiry as StartVersionCheck, so the diagnosis calls the
                    // same "CheckVersion" endpoint with the same data.
                    VersionEnquiry versionEnquiry = new VersionEnquiry
                    {
                        MachineID = MachineID.Local.ID,
                        ProductCode = licenseService.ProductCode,
                        VersionType = ( latestVersion ? "Latest" : "Current" ),
                        LicenseID = licTransport.ID.ToString(),
                        CurrentVersion = environmentService.ProductVersion
                    };

                    // The result type is DiagnosticResponse, not VersionResponse, so actComplete
                    // gets the diagnosis outcome and no version.
                    tracker = Messenger.Start
                        (versionEnquiry
                         , () => new AsyncOnlineDiagnose<VersionEnquiry>
                                    (licTransport.MakeProductWEBCallURL("CheckVersion", SecureConnection), environmentService.ProxyConfig)
                         , actComplete
                        );
                }
            }

            return tracker;
        }

        public bool IsCheckingVersion()
        {
            // True only while a version check from StartVersionCheck is running. A running
            // version-check diagnosis does not count.
            return Messenger.IsTaskRunning(typeof(AsyncOnlineAction<VersionEnquiry, VersionResponse>));
        }

        public void CancelVersionCheck()
        {
            // Cancels by task type, so it stops whichever version check Messenger is running,
            // whoever started it.
            Messenger.CancelTask(typeof(AsyncOnlineAction<VersionEnquiry, VersionResponse>));
        }

        #endregion

        #region Product Download

        /// <summary>
        /// Downloads the product installer on an independent thread.
        /// </summary>
        /// <param name="latestVersion">True if we're to ignore the release stage and simply take the latest available version.</param>
        /// <param name="targetFolder">The target folder to download to.</param>
        /// <param name="actComplete">The return call for when the download is done.</param>
        /// <returns>A ITracker that allows for the caller to track the progress of the download, or NULL if one is already happening.</returns>
        public ITracker<AsyncOnlineDownloadResult> StartProductDownload(bool latestVersion, string targetFolder, Action<ITracker<AsyncOnlineDownloadResult>> actComplete, string endMarker = null)
        {
            ITracker<AsyncOnlineDownloadResult> tracker = null;

            // AsyncOnlineDownload is the lock for every product download, so only one download
            // runs at a time whatever the target folder.
            if ( Messenger.IsTaskRunning(typeof(AsyncOnlineDownload)) == false )
            {
                var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
                var environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
                string newFileName;

                // An installed product gets "Setup.exe" and any other setup gets "Install.zip".
                // The same name is sent to the server and used as the default local file name.
                if ( environmentService.IsInstalled() )
                {
                    newFileName = "Setup.exe";
                }
                else
                {
                    newFileName = "Install.zip";
                }

                var licTransport = licenseService.TransportLicense;

                if ( licTransport != null )
                {
                    // Though the variable is named versionEnquiry, this holds download parameters.
                    // EndMarker is passed on unchanged, and its default is null.
                    AsyncOnlineDownloadParams versionEnquiry = new AsyncOnlineDownloadParams
                    {
                        SourceURL = licTransport.MakeProductDownloadURL(licenseService.ProductCode,
                                                                        newFileName,
                                                                        latestVersion,
                                                                        SecureConnection),
                        TargetFolder = targetFolder,
                        DefaultFileName = newFileName,
                        ProxyConfig = environmentService.ProxyConfig,
                        EndMarker = endMarker
                    };

                    // Unlike the other Start methods, the task object takes no constructor
                    // arguments. Its URL, folder and proxy all travel in the parameters object.
                    tracker = Messenger.Start
                        (versionEnquiry, () => new AsyncOnlineDownload(), actComplete);
                }
            }

            return tracker;
        }

        public bool IsProductDownloading()
        {
            // Reports true for any running AsyncOnlineDownload, including ones started elsewhere.
            return Messenger.IsTaskRunning(typeof(AsyncOnlineDownload));
        }

        public void CancelProductDownload()
        {
            // Cancels any running download by type. Whatever the task leaves on disk is up to
            // AsyncOnlineDownload.
            Messenger.CancelTask(typeof(AsyncOnlineDownload));
        }

        #endregion

        #region License check

        /// <summary>
        /// Checks for an update of license on an independent thread.
        /// </summary>
        /// <param name="licenseCheck">The parameters for the license check.</param>
        /// <param name="actComplete">The return call for when the license check is done.</param>
        /// <returns>A ITracker that allows for the caller to track the progress of the check, or NULL if the check could not be started.</returns>
        public ITracker<LicenseCheckResponse> StartLicenseCheck(LicenseCheckRequest licenseCheck, Action<ITracker<LicenseCheckResponse>> actComplete)
        {
            // This overload does not ask Messenger whether a license check is already running. It
            // returns null only when there is no transport license or the request lists no license
            // IDs.
            ITracker<LicenseCheckResponse> tracker = null;

            var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
            var environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
            var licTransport = licenseService.TransportLicense;

            // The caller must pass a non-null licenseCheck with a non-null LicenseIDs array,
            // because Length is read directly. An empty array means nothing is sent.
            if (licTransport != null && licenseCheck.LicenseIDs.Length > 0)
            {
                // Uses the same task type as the other overload, so IsCheckingLicense and
                // CancelLicenseCheck cover checks started either way.
                tracker = Messenger.Start
                                (licenseCheck
                                    , () => new AsyncOnlineAction<LicenseCheckRequest, LicenseCheckResponse>
                                        (licTransport.MakeProductWEBCallURL("LicenseCheck", SecureConnection), environmentService.ProxyConfig)
                                    , actComplete
                                );
            }

            return tracker;
        }

        /// <summary>
        /// Checks for an update of license on an independent thread.
        /// </summary>
        /// <param name="actComplete">The return call for when the license check is done.</param>
        /// <returns>A ITracker that allows for the caller to track the progress of the check, or NULL if one is already happening.</returns>
        public ITracker<LicenseCheckResponse> StartLicenseCheck(Action<ITracker<LicenseCheckResponse>> actComplete)
        {
            ITracker<LicenseCheckResponse> tracker = null;

            // Returns null at once if any license check, from either overload, is running.
            if ( Messenger.IsTaskRunning(typeof(AsyncOnlineAction<LicenseCheckRequest, LicenseCheckResponse>)) == false )
            {
                var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
                var environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
                var licTransport = licenseService.TransportLicense;
                // Only the IDs of full licenses are sent, as strings. With no full licenses the
                // array is empty and no check starts.
                var licenses = licenseService.Licenses.FullLicenses()
                                             .Select(lic => lic.ID.ToString())
                                             .ToArray();

                // Both conditions must hold: a transport license to build the URL and at least one
                // full license to ask about.
                if ( licTransport != null && licenses.Length > 0 )
                {
                    LicenseCheckRequest licenseCheck = new LicenseCheckRequest
                    {
                        MachineID = MachineID.Local.ID,
                        ProductCode = licenseService.ProductCode,
                        LicenseIDs = licenses,
                        CurrentVersion = environmentService.ProductVersion,
                    };

                    tracker = Messenger.Start
                        (licenseCheck
                            , () => new AsyncOnlineAction<LicenseCheckRequest, LicenseCheckResponse>
                                        (licTransport.MakeProductWEBCallURL("LicenseCheck", SecureConnection), environmentService.ProxyConfig)
                            , actComplete
                         );
                }
            }

            return tracker;
        }

        /// <summary>
        /// Diagnoses the license check call on an independent thread.
        /// </summary>
        /// <param name="actComplete">The return call for when the diagnosis is done.</param>
        /// <returns>A ITracker that allows for the caller to track the progress of the diagnosis, or NULL if one is already happening.</returns>
        public ITracker<DiagnosticResponse> StartLicenseCheckDiagnosis(Action<ITracker<DiagnosticResponse>> actComplete)
        {
            ITracker<DiagnosticResponse> tracker = null;

            // Keyed on AsyncOnlineDiagnose<LicenseCheckRequest>, separate from the real license
            // check, so both can run together.
            if ( Messenger.IsTaskRunning(typeof(AsyncOnlineDiagnose<LicenseCheckRequest>)) == false )
            {
                var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
                var environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
                var licTransport = licenseService.TransportLicense;
                // Collects the same full-license IDs as StartLicenseCheck, so the diagnosis asks
                // about the same licenses.
                var licenses = licenseService.Licenses.FullLicenses()
                                             .Select(lic => lic.ID.ToString())
                                             .ToArray();

                if ( licTransport != null && licenses.Length > 0 )
                {
                    // The request matches the one from StartLicenseCheck and is sent to the same
                    // "LicenseCheck" endpoint, with a diagnostic task in place of the normal
                    // action.
                    LicenseCheckRequest licenseCheck = new LicenseCheckRequest
                    {
                        MachineID = MachineID.Local.ID,
                        ProductCode = licenseService.ProductCode,
                        LicenseIDs = licenses,
                        CurrentVersion = environmentService.ProductVersion,
                    };

                    tracker = Messenger.Start
                        (licenseCheck
                            , () => new AsyncOnlineDiagnose<LicenseCheckRequest>
                                        (licTransport.MakeProductWEBCallURL("LicenseCheck", SecureConnection), environmentService.ProxyConfig)
                            , actComplete
                         );
                }
            }

            return tracker;
        }

        public bool IsCheckingLicense()
        {
            // Covers license checks from both StartLicenseCheck overloads and excludes diagnoses.
            return Messenger.IsTaskRunning(typeof(AsyncOnlineAction<LicenseCheckRequest, LicenseCheckResponse>));
        }

        public void CancelLicenseCheck()
        {
            // Cancels a running license check by type. A running license-check diagnosis is not
            // stopped.
            Messenger.CancelTask(typeof(AsyncOnlineAction<LicenseCheckRequest, LicenseCheckResponse>));
        }

        #endregion

        #region License Sync

        /// <summary>
        /// Synchronize this PC's license on an independent thread.
        /// </summary>
        /// <param name="actComplete">The return call for when the license sync is done.</param>
        /// <returns>A ITracker that allows for the caller to track the progress of the sync, or NULL if one is already happening.</returns>
        public ITracker<LicenseSyncResponse> StartLicenseSync(Action<ITracker<LicenseSyncResponse>> actComplete)
        {
            ITracker<LicenseSyncResponse> tracker = null;

            // One sync at a time, keyed on AsyncOnlineAction<LicenseSyncRequest,
            // LicenseSyncResponse>.
            if ( Messenger.IsTaskRunning(typeof(AsyncOnlineAction<LicenseSyncRequest, LicenseSyncResponse>)) == false )
            {
                var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
                var environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
                var licTransport = licenseService.TransportLicense;
                // Sends a certificate for each full license, built with MakeCertificate(true),
                // where the checks send only IDs. With no full licenses nothing is synced.
                var licenses = licenseService.Licenses.FullLicenses()
                                             .Select(lic => lic.MakeCertificate(true))
                                             .ToArray();

                if ( licTransport != null && licenses.Length > 0 )
                {
                    // Only the machine ID and certificates are sent. Product code and version are
                    // not part of a sync request.
                    LicenseSyncRequest licenseSRequest = new LicenseSyncRequest
                    {
                        MachineID = MachineID.Local.ID,
                        Certificates = licenses
                    };

                    tracker = Messenger.Start
                        (licenseSRequest
                            , () => new AsyncOnlineAction<LicenseSyncRequest, LicenseSyncResponse>
                                        (licTransport.MakeProductWEBCallURL("LicenseSync", SecureConnection), environmentService.ProxyConfig)
                            , actComplete
                        );
                }
            }

            return tracker;
        }

        public bool IsSyncingLicense()
        {
            // True while a sync started by StartLicenseSync is running.
            return Messenger.IsTaskRunning(typeof(AsyncOnlineAction<LicenseSyncRequest, LicenseSyncResponse>));
        }

        public void CancelLicenseSync()
        {
            // Cancels the running sync by its task type.
            Messenger.CancelTask(typeof(AsyncOnlineAction<LicenseSyncRequest, LicenseSyncResponse>));
        }

        #endregion

        #region Evaluation License

        /// <summary>
        /// Checks for a new evaluation license to go to trial.
        /// </summary>
        /// <param name="actComplete">The return call for when the evaluation license check is done.</param>
        /// <returns>A ITracker that allows for the caller to track the progress of the check, or NULL if one is already happening.</returns>
        public ITracker<EvaluationCheckResponse> StartEvaluationLicenseCheck(Action<ITracker<EvaluationCheckResponse>> actComplete)
        {
            ITracker<EvaluationCheckResponse> tracker = null;

            // Unlike the check and sync methods, this and StartEvaluationLicenseFetch do not test
            // TransportLicense for null before starting. The URL is built from licTransport when
            // Messenger calls the factory.
            if ( Messenger.IsTaskRunning(typeof(AsyncOnlineAction<EvaluationCheckRequest, EvaluationCheckResponse>)) == false )
            {
                var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
                var environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
                var licTransport = licenseService.TransportLicense;

                // Only the machine ID and product code are sent. No license IDs are needed to ask
                // about an evaluation.
                EvaluationCheckRequest evalCheck = new EvaluationCheckRequest
                {
                    MachineID = MachineID.Local.ID,
                    ProductCode =  licenseService.ProductCode
                };

                tracker = Messenger.Start
                    (evalCheck
                     , () => new AsyncOnlineAction<EvaluationCheckRequest, EvaluationCheckResponse>
                                (licTransport.MakeProductWEBCallURL("EvaluationLicenseCheck", SecureConnection), environmentService.ProxyConfig)
                     , actComplete
                    );
            }

            return tracker;
        }

        public bool IsCheckingEvaluationLicense()
        {
            // True while an evaluation check is running. A running fetch does not count, since it
            // has a different task type.
            return Messenger.IsTaskRunning(typeof(AsyncOnlineAction<EvaluationCheckRequest, EvaluationCheckResponse>));
        }

        public void CancelEvaluationLicenseCheck()
        {
            // Cancels only the evaluation check, not a fetch.
            Messenger.CancelTask(typeof(AsyncOnlineAction<EvaluationCheckRequest, EvaluationCheckResponse>));
        }

        /// <summary>
        /// Fetches a new evaluation license to go to trial.
        /// </summary>
        /// <param name="actComplete">The return call for when the evaluation license fetch is done.</param>
        /// <returns>A ITracker that allows for the caller to track the progress of the fetch, or NULL if one is already happening.</returns>
        public ITracker<EvaluationFetchResponse> StartEvaluationLicenseFetch(Action<ITracker<EvaluationFetchResponse>> actComplete)
        {
            ITracker<EvaluationFetchResponse> tracker = null;

            // The fetch has its own task type, so it can run while an evaluation check is in
            // progress.
            if ( Messenger.IsTaskRunning(typeof(AsyncOnlineAction<EvaluationFetchRequest, EvaluationFetchResponse>)) == false )
            {
                var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
                var environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
                var licTransport = licenseService.TransportLicense;

                // Carries the same fields as the evaluation check. Only the endpoint
                // "EvaluationLicenseFetch" and the response type differ.
                EvaluationFetchRequest evalFetch = new EvaluationFetchRequest
                {
                    MachineID = MachineID.Local.ID,
                    ProductCode = licenseService.ProductCode
                };

                tracker = Messenger.Start
                (evalFetch
                 , () => new AsyncOnlineAction<EvaluationFetchRequest, EvaluationFetchResponse>
                            (licTransport.MakeProductWEBCallURL("EvaluationLicenseFetch", SecureConnection), environmentService.ProxyConfig)
                 , actComplete
                );
            }

            return tracker;
        }

        public bool IsFetchingEvaluationLicense()
        {
            // True while StartEvaluationLicenseFetch's task is running.
            return Messenger.IsTaskRunning(typeof(AsyncOnlineAction<EvaluationFetchRequest, EvaluationFetchResponse>));
        }

        public void CancelEvaluationLicenseFetch()
        {
            // Cancels the running evaluation fetch by type.
            Messenger.CancelTask(typeof(AsyncOnlineAction<EvaluationFetchRequest, EvaluationFetchResponse>));
        }

        #endregion

        #endregion

        #region Version check

        /// <summary>
        /// Runs the automatic new-version check. It does nothing if it ran in the last 30 minutes
        /// or if this instance has already recorded a reply or decided to skip. Otherwise it checks
        /// when settings allow it or the last run crashed.
        /// </summary>
        internal void NewVersionStartCheck()
        {
            // _dtVersionLastReply is set by a reply, a skip inside the window or a disabled
            // setting, and is never cleared. Once it has a value, this method returns early for
            // the rest of the object's life.
            if ((DateTime.Now - _dtVersionLastChecked <= TimeSpan.FromMinutes(30))
                    || _dtVersionLastReply.HasValue )
            {
                return;
            }

            // The debug path starts a check at once and returns before the crash flag is read or
            // _dtVersionLastChecked is updated.
            if ( _bDebugVersionCheck )
            {
                StartVersionCheck(false, ProcessOnlineVersion);
                return;
            }

            IAppFacilitiesService service = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();
            // The crash flag is read and then cleared straight away, so one crash forces at most
            // one check, even if that check then fails.
            var bCrashPrevious = service.AppSettings.GetValue<bool>("Application\\Crashed", false);

            service.AppSettings.SetValue("Application\\Crashed", null);

            var setting = service.AppSettings.AddPath("Application\\Online");

            // A previous crash overrides both the enabled setting and the gap below.
            // VersionCheckEnabled defaults to true when missing.
            if ( setting.GetValue("VersionCheckEnabled", true) | bCrashPrevious )
            {
                // A missing LastVersionCheck defaults to now. With the default one-day gap this
                // puts the first run inside the window, so no request is sent.
                var dtLast = setting.GetValue("LastVersionCheck", DateTime.Now);
                TimeSpan minSpan;
                int iVersionCheckGap = setting.GetValue("VersionCheckGap", 1);

                // A stored date in the future, for example after a clock change, is pulled back to
                // now so it cannot hold off checks for a long time.
                if ( dtLast > DateTime.Now )
                {
                    dtLast = DateTime.Now;
                }
                // Truncating to midnight counts the gap in calendar days. With a last check Monday
                // at 23:00 and a gap of 1, a run on Tuesday at 00:30 is 24.5 hours past Monday
                // midnight, which is more than one day, so it checks.
                dtLast = dtLast.Date;

                // The gap is clamped to 0..14 days, the same range NewVersionScheduleCheck stores.
                // A gap of 0 makes nearly every run check, since any time after midnight is more
                // than zero.
                iVersionCheckGap = Math.Max(0, iVersionCheckGap);
                iVersionCheckGap = Math.Min(14, iVersionCheckGap);
                minSpan = TimeSpan.FromDays(iVersionCheckGap);

                if ( DateTime.Now - dtLast > minSpan | bCrashPrevious )
                {
                    StartVersionCheck(false, ProcessOnlineVersion);
                    // Resetting the gap to 1 makes a longer gap from NewVersionScheduleCheck last
                    // for a single check. LastVersionCheck itself is written only when a reply
                    // arrives.
                    setting["VersionCheckGap"] = 1;
                }
                else
                {
                    // The logged next-check time is now plus the gap. The flag set on the next
                    // line stops further attempts until a new instance is used.
                    AppLog.Output.WriteWarning("Inside the check window - next check at '" + (DateTime.Now + minSpan).ToString()  + "'", "Online Version Check");
                    _dtVersionLastReply = DateTime.Now;
                }
            }
            else
            {
                AppLog.Output.WriteWarning("Check disabled", "Online Version Check");
                _dtVersionLastReply = DateTime.Now;
            }

            // Starts the 30-minute throttle on every non-debug path, whether a check was started,
            // skipped or disabled.
            _dtVersionLastChecked = DateTime.Now;
        }

        /// <summary>
        /// Stores the day gap for the next automatic check and turns automatic checks back on.
        /// Values below 0 become 0 and above 14 become 14, so 30 is stored as 14.
        /// </summary>
        internal void NewVersionScheduleCheck(int intDays)
        {
            IAppFacilitiesService facilities = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();
            var setting = facilities.AppSettings.AddPath("Application\\Online");
            int intGap = Math.Max(0, intDays);

            intGap = Math.Min(14, intGap);

            setting["VersionCheckGap"] = intGap;
            setting["VersionCheckEnabled"] = true;
        }

        /// <summary>
        /// BeginInvoke takes a Delegate, so a named delegate type is needed to pass the method
        /// group and tracker through the dispatcher.
        /// </summary>
        delegate void Delegate_ProcessOnlineVersion(ITracker<VersionResponse> tracker);

        /// <summary>
        /// This is the completion callback that NewVersionStartCheck passes to StartVersionCheck.
        /// It queues the real handling on the WPF application's dispatcher and returns without
        /// waiting for it.
        /// </summary>
        private void ProcessOnlineVersion(ITracker<VersionResponse> tracker)
        {
            Delegate_ProcessOnlineVersion action = Sync_ProcessOnlineVersion;

            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                action,
                tracker);
        }

        /// <summary>
        /// Runs on the dispatcher thread. It records the reply, saves the online version if it is
        /// not older, and sends MsgNewVersion through the Mediator only when the online version is
        /// strictly newer.
        /// </summary>
        private void Sync_ProcessOnlineVersion(ITracker<VersionResponse> tracker)
        {
            IAppEnvironmentService environmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
            IAppFacilitiesService facilities = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();

            try
            {
                Version curVersion = _GetVersion(environmentService.ProductVersion);
                // If the tracker has no result, this line throws before _dtVersionLastReply is
                // set. The catch logs the error, so NewVersionStartCheck can try again once its 30
                // minutes have passed.
                Version onlineVersion = _GetVersion(tracker.Result.LatestVersion);
                var setting = facilities.AppSettings.AddPath("Application\\Online");

                // The reply time and LastVersionCheck are saved before comparing, so the day gap
                // starts from this reply even if nothing newer is found.
                _dtVersionLastReply = DateTime.Now;
                setting["LastVersionCheck"] = DateTime.Now;

                if ( onlineVersion >= curVersion )
                {
                    setting["OnlineVersion"] = tracker.Result.LatestVersion;
                }

                // An equal version is stored above but raises no message. In debug mode the
                // message is sent even when nothing is newer.
                if (onlineVersion > curVersion || _bDebugVersionCheck)
                {
                    AppLog.Output.WriteWarning("Online version detected '"
                                               + onlineVersion + "' newer than '"
                                               + curVersion + "'", "Online Version Check");

                    ApplicationInstance.Current.Mediator.SendOne(this, new MsgNewVersion(tracker.Result.LatestVersion));
                }
            }
            catch(Exception e_)
            {
                // Catches every exception from parsing, settings or the mediator, so a failed
                // reply is logged and never reaches the dispatcher as an unhandled error.
                AppLog.Output.WriteError("Online version check", "Online Version Check", e_);
            }
        }

        /// <summary>
        /// Any string that Version.TryParse rejects, including null or empty, becomes 1.0.0.0. If
        /// both strings fail, the versions compare equal, so OnlineVersion is saved and no message
        /// is sent.
        /// </summary>
        private Version _GetVersion(string version)
        {
            Version ver;

            if ( Version.TryParse(version, out ver) == false )
            {
                ver = new Version(1,0,0,0);
            }

            return ver;
        }

        #endregion

        #region Members

        /// <summary>
        /// Starting at DateTime.MinValue lets the first call pass the 30-minute throttle.
        /// </summary>
        private DateTime _dtVersionLastChecked = DateTime.MinValue;
        /// <summary>
        /// Null until a reply arrives or the check is skipped or disabled. After that,
        /// NewVersionStartCheck returns early on every call.
        /// </summary>
        private DateTime? _dtVersionLastReply = null;
        /// <summary>
        /// When true, the schedule is bypassed and a new-version message is sent whatever the
        /// online version. It is fixed at construction.
        /// </summary>
        private readonly bool _bDebugVersionCheck;

        #endregion
    }
}
