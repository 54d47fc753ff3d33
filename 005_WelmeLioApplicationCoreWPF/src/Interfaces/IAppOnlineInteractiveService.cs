/*
 * Asynchronous online operations: version checks, product downloads, license checks and syncs, and
 * evaluation license checks and fetches. Each Start method returns an ITracker for its response
 * type and takes a callback that receives a tracker of that same type. Most operations also have a
 * matching Is… query and a Cancel… method, but the two diagnosis starts have no query or cancel of
 * their own.
 */
using System;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.Core.WEB.Direct.API.Model;
using WelmeLio.Core.WEB.Action;

namespace WelmeLio.ApplicationCore.WPF.Interfaces
{
    public interface IAppOnlineInteractiveService : IAppOnlineService, IService
	{
        /// <summary>
        /// latestVersion is passed through, and the same flag appears on the diagnosis and download
        /// starts.
        /// </summary>
        ITracker<VersionResponse> StartVersionCheck(bool latestVersion, Action<ITracker<VersionResponse>> actComplete);

        ITracker<DiagnosticResponse> StartVersionCheckDiagnosis(bool latestVersion, Action<ITracker<DiagnosticResponse>> actComplete);

        bool IsCheckingVersion();

        void CancelVersionCheck();

        /// <summary>
        /// endMarker is optional and defaults to null.
        /// </summary>
        ITracker<AsyncOnlineDownloadResult> StartProductDownload(bool latestVersion, string targetFolder, Action<ITracker<AsyncOnlineDownloadResult>> actComplete, string endMarker = null);

        bool IsProductDownloading();

        void CancelProductDownload();

        ITracker<LicenseCheckResponse> StartLicenseCheck(LicenseCheckRequest licenseCheck, Action<ITracker<LicenseCheckResponse>> actComplete);

        /// <summary>
        /// Overload with no request argument, unlike the one above.
        /// </summary>
        ITracker<LicenseCheckResponse> StartLicenseCheck(Action<ITracker<LicenseCheckResponse>> actComplete);

        ITracker<DiagnosticResponse> StartLicenseCheckDiagnosis(Action<ITracker<DiagnosticResponse>> actComplete);

        bool IsCheckingLicense();

        void CancelLicenseCheck();

        ITracker<LicenseSyncResponse> StartLicenseSync(Action<ITracker<LicenseSyncResponse>> actComplete);

        bool IsSyncingLicense();

        void CancelLicenseSync();

        ITracker<EvaluationCheckResponse> StartEvaluationLicenseCheck(Action<ITracker<EvaluationCheckResponse>> actComplete);

        bool IsCheckingEvaluationLicense();

        void CancelEvaluationLicenseCheck();

        ITracker<EvaluationFetchResponse> StartEvaluationLicenseFetch(Action<ITracker<EvaluationFetchResponse>> actComplete);

        bool IsFetchingEvaluationLicense();

        void CancelEvaluationLicenseFetch();
    }
}
