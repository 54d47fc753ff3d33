using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using System;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.Core.WEB.Action;

namespace WelmeLio.ApplicationCore.WPF.Interfaces
{
    /// <summary>
    /// Drives the update cycle, from version check through installer download, and keeps the latest
    /// tracker of each step.
    /// </summary>
    public interface IAppUpdateService : IService
    {
        /// <summary>
        /// Gets when we changed state last
        /// </summary>
        DateTime LastStateChange { get; }

        /// <summary>
        /// Gets our current state
        /// </summary>
        UpdateStateModel CurrentState { get; }

        /// <summary>
        /// Gets if we're currently active or not.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Most recent version check
        /// </summary>
        ITracker<VersionResponse> TrackerCheck { get; }

        /// <summary>
        /// Most recent installer download
        /// </summary>
        ITracker<AsyncOnlineDownloadResult> TrackerDownload { get; }

        /// <summary>
        /// Gets or sets if we should install the update when
        /// the app closes
        /// </summary>
        bool InstallOnClose { get; set; }

        /// <summary>
        /// Starts checking for updates.
        /// </summary>
        ITracker<VersionResponse> StartCheck();

        /// <summary>
        /// Starts the download for an update.
        /// </summary>
        ITracker<AsyncOnlineDownloadResult> StartDownload();

        /// <summary>
        /// Performs a check if outside the threshold of our period.
        /// </summary>
        void PeriodCheck();

        /// <summary>
        /// Shows the update to the user.
        /// </summary>
        void ShowUpdate();

        /// <summary>
        /// If we should show the update to the user.
        /// </summary>
        bool ShouldShowUpdate();

        /// <summary>
        /// If we have an update available we can action.
        /// </summary>
        bool HaveUpdate();

        /// <summary>
        /// Suspends updating.
        /// </summary>
        void PauseUpdate();

        /// <summary>
        /// Resets active and pending updates.
        /// </summary>
        void ResetUpdates();
    }
}
