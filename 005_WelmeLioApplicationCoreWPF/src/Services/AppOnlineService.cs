/*
 * Runs the application's online calls against URLs built from the primary license. Fetching a
 * license and checking the version run as Messenger tasks keyed by their AsyncOnlineAction type,
 * so a second start while one is running returns null. PostError makes a blocking XmlCall.
 * NewVersionStartCheck decides from settings, a crash flag and two per-instance timestamps whether
 * to start an automatic version check. The result comes back through ProcessOnlineVersion, which
 * hands it to the WPF dispatcher; there the check time and online version are stored and
 * MsgNewVersion is sent when a newer version exists. NewVersionScheduleCheck stores the gap in
 * days between checks and turns checking back on.
 */
using System;
using System.ComponentModel;
using System.Windows;

using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.Messages;
using WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Encrypt;
using WelmeLio.Core.Settings;
using WelmeLio.Core.WEB.Action;
using WelmeLio.Core.WEB.Direct.Resource;
using WelmeLio.Product.Descriptor.OnlineV1;

namespace WelmeLio.ApplicationCore.WPF.Services
{
    public class AppOnlineService : IAppOnlineService
    {
        /// <summary>
        /// Passed to MakeProductWEBCallURL for every call URL.
        /// </summary>
        private readonly bool _bSecureConnection = true;
        /// <summary>
        /// Set only to false in the constructor. When true, it skips the settings gate in
        /// NewVersionStartCheck and sends MsgNewVersion even when the version is not newer.
        /// </summary>
        private bool           _bDebugVersionCheck;
        /// <summary>
        /// Once this has a value, NewVersionStartCheck does nothing more, and nothing in this class
        /// clears it. It is set on a reply, and also when a check is skipped because it is disabled
        /// or inside the gap.
        /// </summary>
        private DateTime?      _dtVersionLastReply;
        /// <summary>
        /// MinValue makes the first NewVersionStartCheck pass its 30-minute test at once.
        /// </summary>
        private DateTime       _dtVersionLastChecked = DateTime.MinValue;

        internal AppOnlineService()
        {
            _bDebugVersionCheck = false;
        }

        #region Web calls

        /// <summary>
        /// Returns null without starting anything when a fetch is already running or there is no
        /// primary license. The request takes its product code from the license service, not from
        /// the license itself.
        /// </summary>
        public ITracker< ProLicenseResponse > StartFetchLicense( string strEmailAddress, Action< ITracker< ProLicenseResponse > > actComplete )
        {
            ITracker< ProLicenseResponse > tracker = null;

            if( !Messenger.IsTaskRunning(typeof( AsyncOnlineAction< ProLicenseRequest, ProLicenseResponse > )) )
            {
                IAppLicenseService license = Core.Architecture.Service.Locator.Locate< IAppLicenseService >();
                Boot.Product.License licCurrent = license.PrimaryLicense;

                if( licCurrent != null )
                {
                    ProLicenseRequest request = new ProLicenseRequest();
                    request.ProductCode = license.ProductCode;
                    request.MachineID = WelmeLio.ApplicationCore.Boot.Local.MachineID.Local.ID;

                    // Messenger receives a factory for the action rather than an action instance.
                    // The action's type is the key that IsFetchingLicense and CancelFetchLicense
                    // use.
                    tracker = Messenger.Start< ProLicenseRequest, ProLicenseResponse >( request,
                                                                                        () =>
                                                                                        new AsyncOnlineAction< ProLicenseRequest, ProLicenseResponse >( licCurrent.MakeProductWEBCallURL( "ProLicenseRequest", _bSecureConnection ) ), actComplete );
                }
            }

            return tracker;
        }

        public bool IsFetchingLicense()
        {
            return Messenger.IsTaskRunning( typeof( AsyncOnlineAction< ProLicenseRequest, ProLicenseResponse > ) );
        }

        public void CancelFetchLicense()
        {
            Messenger.CancelTask( typeof( AsyncOnlineAction< ProLicenseRequest, ProLicenseResponse > ) );
        }

        public ITracker< VersionResponse > StartVersionCheck( Action< ITracker< VersionResponse > > actComplete )
        {
            ITracker< VersionResponse > tracker = null;

            // The same type key is used in IsCheckingVersion and CancelVersionCheck.
            if( !Messenger.IsTaskRunning(typeof( AsyncOnlineAction< VersionEnquiry, VersionResponse > )) )
            {
                IAppLicenseService license = Core.Architecture.Service.Locator.Locate< IAppLicenseService>();
                IAppEnvironmentService environment = Core.Architecture.Service.Locator.Locate< IAppEnvironmentService>();
                Boot.Product.License licCurrent = license.PrimaryLicense;

                // No primary license means no check, and the method returns null.
                if( licCurrent != null )
                {
                    VersionEnquiry enquiry = new VersionEnquiry();
                    enquiry.MachineID = WelmeLio.ApplicationCore.Boot.Local.MachineID.Local.ID;
                    enquiry.ProductCode = licCurrent.ProductCode;
                    enquiry.LicenseID = licCurrent.ID.ToString();
                    enquiry.CurrentVersion = environment.ProductVersion;

                    tracker = Messenger.Start< VersionEnquiry, VersionResponse >( enquiry,
                                                                                  () =>
                                                                                  new AsyncOnlineAction< VersionEnquiry, VersionResponse >( licCurrent.MakeProductWEBCallURL( "CheckVersion", _bSecureConnection ) ), actComplete );
                }
            }

            return tracker;
        }

        public bool IsCheckingVersion()
        {
            return Messenger.IsTaskRunning( typeof( AsyncOnlineAction< VersionEnquiry, VersionResponse > ) );
        }

        public void CancelVersionCheck()
        {
            Messenger.CancelTask( typeof( AsyncOnlineAction< VersionEnquiry, VersionResponse > ) );
        }

        public ErrorResponse PostError( ErrorReport errorReport,
                                        string      strReplyEmail,
                                        string      strAdditionalInfo )
        {
            IAppEnvironmentService environment = Core.Architecture.Service.Locator.Locate< IAppEnvironmentService>();
            IAppLicenseService license = Core.Architecture.Service.Locator.Locate< IAppLicenseService >();
            Boot.Product.License licCurrent = license.PrimaryLicense;

            // Make the post request
            ErrorPost postError = new ErrorPost();
            postError.MachineID = WelmeLio.ApplicationCore.Boot.Local.MachineID.Local.ID;
            postError.ProductCode = licCurrent.ProductCode;
            postError.LicenseID = licCurrent.ID.ToString();
            postError.CurrentVersion = environment.ProductVersion;
            postError.Type = "Error";
            postError.Email = strReplyEmail;
            postError.AdditionalInfo = strAdditionalInfo;
            // Hashes the stack trace, or the message when there is no stack trace. The same
            // failure therefore gives the same ErrorID on every post.
            postError.ErrorID = Identifier.CreateMD5Hash( string.IsNullOrEmpty( errorReport.Error.StackTrace ) ? errorReport.Error.Message : errorReport.Error.StackTrace, false );
            postError.Report = errorReport.EncodedReport;

            string strWebUrl = licCurrent.MakeProductWEBCallURL( "PostError", _bSecureConnection );
            // Runs on the calling thread and returns the ErrorResponse that Execute produces.
            XmlCall action = new XmlCall( 5000 );
            return action.Execute< ErrorPost, ErrorResponse >( strWebUrl, postError );
        }

        /// <summary>
        /// Starts a check only when 30 minutes have passed since the last run and no reply or skip
        /// has been recorded. In the debug branch _dtVersionLastChecked is not updated.
        /// </summary>
        internal void NewVersionStartCheck()
        {
            // Make sure we start pretty soon after start-up
            if( ( DateTime.Now - _dtVersionLastChecked )        > TimeSpan.FromMinutes( 30 ) &&
                ( _dtVersionLastReply.HasValue == false ) )
            {
                if( _bDebugVersionCheck )
                {
                    StartVersionCheck( ProcessOnlineVersion );
                }
                else
                {
                    // Check against the settings
                    IAppFacilitiesService facility = Core.Architecture.Service.Locator.Locate< IAppFacilitiesService >();
                    // The crash flag is read and cleared at once, so a crash forces exactly one
                    // check on the next run, even when checking is disabled.
                    bool bCrashed = facility.AppSettings.GetValue<bool>("Application\\Crashed", false);
                    facility.AppSettings.SetValue("Application\\Crashed", null);

                    Setting setting = facility.AppSettings.AddPath("Application\\Online");
                    if( setting.GetValue<bool>( "VersionCheckEnabled", true ) | bCrashed )
                    {
                        // With no stored date, now is the default. Truncated to midnight, it
                        // passes the gap test only when the gap is 0 or the app has crashed.
                        DateTime dtVersionCheck = setting.GetValue<DateTime>( "LastVersionCheck", DateTime.Now );
                        TimeSpan Gap;
                        int iDays = setting.GetValue<int>( "VersionCheckGap", 1 );

                        // Parse it
                        if( dtVersionCheck > DateTime.Now )
                        {
                            dtVersionCheck = DateTime.Now;
                        }

                        // Measuring from midnight lets a check happen earlier in the day. Example:
                        // last check yesterday 23:00 and now 08:00 with a gap of 1: midnight
                        // yesterday to now is 32 hours, more than 24, so a check starts.
                        dtVersionCheck = dtVersionCheck.Date;
                        // The gap is held to 0–14 days, the same range NewVersionScheduleCheck
                        // stores.
                        iDays = Math.Max( 0, iDays );
                        iDays = Math.Min( 14, iDays );
                        Gap = TimeSpan.FromDays( iDays );

                        if( ( DateTime.Now - dtVersionCheck ) > Gap | bCrashed )
                        {
                            StartVersionCheck( ProcessOnlineVersion );

                            // After a check starts, the gap goes back to the default of one day,
                            // replacing any gap set by NewVersionScheduleCheck.
                            setting["VersionCheckGap"] = 1;
                        }
                        else
                        {
                            Logging.WriteWarning( "Inside the check window - next check at '" + ( DateTime.Now + Gap ) + "'", "Online Version Check" );
                            // Marking a reply here stops further attempts for this instance until
                            // the application restarts.
                            _dtVersionLastReply = DateTime.Now;
                        }
                    }
                    else
                    {
                        Logging.WriteWarning( "Check disabled", "Online Version Check" );
                        _dtVersionLastReply = DateTime.Now;
                    }

                    _dtVersionLastChecked = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Clamps the gap: 30 becomes 14 and -3 becomes 0. It also re-enables checking, so a later
        /// NewVersionStartCheck uses this gap.
        /// </summary>
        internal void NewVersionScheduleCheck( int intDays )
        {
            // Save the days to wait
            IAppFacilitiesService facility = Core.Architecture.Service.Locator.Locate< IAppFacilitiesService >();

            Setting setting = facility.AppSettings.AddPath("Application\\Online");

            // Parse it
            int days = Math.Max( 0, intDays );
            days = Math.Min( 14, days );

            // Save it
            setting["VersionCheckGap"] = days;
            setting["VersionCheckEnabled"] = true;
        }

        private delegate void Delegate_ProcessOnlineVersion( ITracker< VersionResponse > tracker );

        private void ProcessOnlineVersion( ITracker< VersionResponse > tracker )
        {
            Delegate_ProcessOnlineVersion d = Sync_ProcessOnlineVersion;

            // BeginInvoke queues the work on the application dispatcher and returns without
            // waiting. The settings and the message are then handled on that dispatcher's thread.
            Application.Current.Dispatcher.BeginInvoke( d, tracker );
        }

        private void Sync_ProcessOnlineVersion( ITracker< VersionResponse > tracker )
        {
            IAppEnvironmentService      environment = Core.Architecture.Service.Locator.Locate< IAppEnvironmentService>();
            IAppFacilitiesService       service     = Core.Architecture.Service.Locator.Locate< IAppFacilitiesService >();

            try
            {
                // A version string that cannot be parsed, or a missing Result, throws before
                // _dtVersionLastReply is set. The catch only logs, so a later NewVersionStartCheck
                // can try again.
                Version iCurrent = new Version( environment.ProductVersion );
                Version iLatest = new Version( tracker.Result.LatestVersion );
                Setting setting = service.AppSettings.AddPath( "Application\\Online" );

                _dtVersionLastReply = DateTime.Now;
                setting["LastVersionCheck"] = DateTime.Now;

                // The online version is stored when it is equal or newer, but a message is sent
                // only when it is strictly newer. Example: current 2.1.0 and latest 2.1.0 stores
                // the value and sends nothing; latest 2.2.0 also sends MsgNewVersion.
                if( iLatest >= iCurrent )
                {
                    setting["OnlineVersion"] = tracker.Result.LatestVersion;
                }

                // Check if we should message
                if( iLatest > iCurrent ||
                    _bDebugVersionCheck )
                {
                    Logging.WriteWarning( "Online version detected '" + iLatest + "' newer than '" + iCurrent + "'", "Online Version Check" );

                    Core.Architecture.Mediator.Messenger.SendOne( this, new MsgNewVersion( tracker.Result.LatestVersion ) );
                }
            }
            catch( Exception exc )
            {
                // Write it out to the debug trace
                Logging.WriteError( "Online version check", "Online Version Check", exc );
            }
        }

        #endregion Web calls
    }
}
