/*
 * Drives a banner that rotates messages and reports an online evaluation offer. A 6.5-second
 * DispatcherTimer advances MessagePanel on every tick. While fewer than five checks have been made
 * and none is pending, each tick also starts an evaluation check through the online service. Each
 * check or fetch keeps its tracker in a field until its callback arrives; the callback posts to
 * the UI dispatcher, clears the tracker, and sets EvalMessage and ShowDownloadEvalLink from the
 * response. CommandDownloadEval starts a license fetch whose certificate goes to the license
 * service, and CommandNavigateExternal sends an open-link message through the mediator.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace WelmeLio.ApplicationCore.WPF.Banner.ViewModel
{
    public class PanelBannerLiteViewModel : BaseComponentViewModel, IMessageBanner
    {
        //------------------------------------------------------------------
        private readonly IAppOnlineInteractiveService _appOnlineService;
        private readonly IAppLicenseService _licenseService;
        private readonly MessagePanelModel _messagePanel;

        /// <summary>
        /// Created here but hooked and started only outside design mode; DisposeObject must unhook
        /// it so ticks stop calling into this instance.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
        private string _strLiteMessage = string.Empty;

        private string _strEvalMessage = string.Empty;
        private bool _showDownloadEvalLink = false;

        //EVALUATION COMMANDS
        private RelayCommand _rcNavigateExternal = null;
        RelayCommand _rcDownloadEval = null;

        //EVALUATION PRIVATES
        private ITracker<EvaluationCheckResponse> _trackerCheck;
        /// <summary>
        /// Counts the checks started by the timer; ticks stop starting checks at 5, and a
        /// successful response forces it to 10 so no further check starts.
        /// </summary>
        private int _checkAttempts;

        private ITracker<EvaluationFetchResponse> _trackerFetch;

        //------------------------------------------------------------------
        public PanelBannerLiteViewModel()
        {
            _appOnlineService = ZoneApplication.Current.Services.Locate<IAppOnlineInteractiveService>();
            _licenseService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();

            _messagePanel = new MessagePanelModel();

            // The timer is skipped in the designer, so no ticks or online checks run there.
            if (!BaseCoreViewModel.InDesignMode())
            {
                 //
                // THIS TIMER WILL KEEP SCROLLING THE MESSAGE PANEL
                // WHEN INTERVAL EXPIRES IT WILL KNOW TO CHANGE SLIDE
                //
                _timerUpdate.Tick += _timerUpdate_Tick;
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(6500);
                _timerUpdate.IsEnabled = true;
            }
        }

        //------------------------------------------------------------------
        protected override void DisposeObject()
        {
            // Mirrors the constructor's design-mode test, because the handler was attached only
            // outside design mode.
            if (!BaseCoreViewModel.InDesignMode())
            {
                _timerUpdate.Tick -= _timerUpdate_Tick;
                _timerUpdate.IsEnabled = false;
            }

            base.DisposeObject();
        }

        //------------------------------------------------------------------
        public MessagePanelModel MessagePanel => _messagePanel;

        //------------------------------------------------------------------
        public string CompanyName => AppEnvironment.CompanyName;
        public string ProductName => AppEnvironment.ProductName;

        //------------------------------------------------------------------
        // MESSAGE PROPERTIES
        //------------------------------------------------------------------
        public string LiteMessage
        {
            get => _strLiteMessage;

            set
            {
                // Both names are raised again when SetAndNotify reports a change, so bindings to
                // the derived HaveLiteMessage refresh together with the text.
                if (SetAndNotify(ref _strLiteMessage, value, nameof(LiteMessage)))
                {
                    RaisePropertyChanged(nameof(LiteMessage));
                    RaisePropertyChanged(nameof(HaveLiteMessage));
                }
            }
        }

        //------------------------------------------------------------------
        public bool HaveLiteMessage => !(string.IsNullOrEmpty(_strLiteMessage));

        //------------------------------------------------------------------
        public string EvalMessage
        {
            get => _strEvalMessage;

            set
            {
                // Same pattern as LiteMessage: HaveEvalMessage is re-raised whenever the text
                // changes.
                if (SetAndNotify(ref _strEvalMessage, value, nameof(EvalMessage)))
                {
                    RaisePropertyChanged(nameof(EvalMessage));
                    RaisePropertyChanged(nameof(HaveEvalMessage));
                }
            }
        }

        //------------------------------------------------------------------
        public bool HaveEvalMessage => !(string.IsNullOrEmpty(_strEvalMessage));

        //------------------------------------------------------------------
        // ONLINE PROPERTIES
        //------------------------------------------------------------------

        public bool ShowOnlineActivity => ((_trackerCheck != null) || (_trackerFetch != null));

        /// <summary>
        /// Code that changes this also calls InvalidateRequerySuggested, so CanDownloadEval is
        /// re-read and the button follows the link's visibility.
        /// </summary>
        public bool ShowDownloadEvalLink
        {
            get => _showDownloadEvalLink;

            set => SetAndNotify(ref _showDownloadEvalLink, value, nameof(ShowDownloadEvalLink));
        }

        //------------------------------------------------------------------
        // COMMANDS PROPERTIES
        //------------------------------------------------------------------

        public RelayCommand CommandDownloadEval => _rcDownloadEval ?? (_rcDownloadEval = new RelayCommand(ActionDownloadEval, CanDownloadEval));
        /// <summary>
        /// Both commands are built on first read and reused afterwards.
        /// </summary>
        public RelayCommand CommandNavigateExternal => _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal, CanNavigateExternal));


        //------------------------------------------------------------------
        // DOWNLOAD EVAL COMMANDS 
        //------------------------------------------------------------------
        private void ActionDownloadEval(object objParams)
        {
            // Clicks are ignored while a fetch is pending, so at most one fetch tracker exists at
            // a time.
            if (_trackerFetch != null)
                return;

            // The tracker is kept until ProcessEvaluationFetch runs; raising ShowOnlineActivity
            // lets the busy indicator appear right away.
            _trackerFetch = _appOnlineService.StartEvaluationLicenseFetch(ProcessEvaluationFetch);

            RaisePropertyChanged(nameof(ShowOnlineActivity));
        }

        //------------------------------------------------------------------
        private bool CanDownloadEval(object obj)
        {
            // The command is disabled while a fetch is pending and otherwise enabled exactly when
            // the download link is shown.
            if (_trackerFetch != null)
                return (false);

            return (ShowDownloadEvalLink);
        }

        private void ProcessEvaluationCheck(ITracker<EvaluationCheckResponse> tracker)
        {
            // Posts the handling to the application dispatcher so field, property and command
            // changes happen on the UI thread, whichever thread invokes the callback.
            var updateDelegate = new Delegate_ProcessEvaluationCheck(Sync_ProcessEvaluationCheck);

            Application.Current.Dispatcher.BeginInvoke(updateDelegate, tracker);
        }

        //------------------------------------------------------------------
        private void Sync_ProcessEvaluationCheck(ITracker<EvaluationCheckResponse> tracker)
        {
            // With these defaults, a non-success status leaves the message null and the link
            // hidden, which makes HaveEvalMessage false.
            string strMessage = default;
            bool bEnabledDownload = default;

            //WE HAVE A RESPONSE - DON'T WANT ANOTHER CHECK
            _trackerCheck = null;

            // The tracker is cleared before parsing, so after a non-success response the next tick
            // can start another check while fewer than five have been made.
            try
            {
                var response = tracker.Result;

                // Only a response whose status code equals this exact string is parsed; a null
                // response or any other status keeps the defaults.
                if (response?.StatusCode == "SUCESS")
                {
                    // Both dates empty is treated as an open offer: the available day count is
                    // shown and the download link enabled.
                    if (string.IsNullOrEmpty(response.DateIssued) && string.IsNullOrEmpty(response.DateExpires))
                    {
                        strMessage = $"Free {response.DaysAvailable} day Pro version available";

                        bEnabledDownload = true;
                    }
                    else
                    {
                        DateTimeOffset dateEnds;

                        if (DateTimeOffset.TryParse(response.DateExpires, out dateEnds))
                        {
                            // Rounds the remaining days away from zero: an expiry 2.5 days ahead
                            // gives 3, and one 1.4 days ago gives -1 and the text "Evaluation
                            // ended 1 days ago".
                            int nDays = (int)Math.Round((dateEnds - DateTimeOffset.Now).TotalDays, MidpointRounding.AwayFromZero);

                            // Now is read again here, so an expiry only minutes away still counts
                            // as future even though nDays rounds to 0.
                            if (dateEnds > DateTimeOffset.Now)
                            {
                                strMessage = $"Free {nDays} day Pro Version available";

                                bEnabledDownload = true;
                            }
                            else
                            {
                                strMessage = $"Evaluation ended {Math.Abs(nDays)} days ago";
                            }
                        }

                        // Reached when DateExpires does not parse, which leaves the link hidden.
                        if (string.IsNullOrEmpty(strMessage))
                        {
                            strMessage = "Evaluation already claimed";
                        }
                    }

                    _checkAttempts = 10; //DID A SUCCESS - DON'T TRY MORE
                }
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError("Online License check", $"Online License Check", ex);
                // Any exception gives this message with the link hidden; _checkAttempts is not
                // raised, so later ticks may check again.
                strMessage = $"Free evaluation not available";
            }

            EvalMessage = strMessage;
            ShowDownloadEvalLink = bEnabledDownload;

            RaisePropertyChanged(nameof(ShowOnlineActivity));
            // Makes WPF re-evaluate CanExecute so CommandDownloadEval follows the new
            // ShowDownloadEvalLink.
            CommandManager.InvalidateRequerySuggested();
        }

        //------------------------------------------------------------------
        private void ProcessEvaluationFetch(ITracker<EvaluationFetchResponse> tracker)
        {
            var updateDelegate = new Delegate_ProcessEvaluationFetch(Sync_ProcessEvaluationFetch);

            Application.Current.Dispatcher.BeginInvoke(updateDelegate, tracker);
        }

        //------------------------------------------------------------------
        private void Sync_ProcessEvaluationFetch(ITracker<EvaluationFetchResponse> tracker)
        {
            // The defaults assume failure: the message says unavailable and the link stays shown
            // so the user can try again.
            string strMessage = $"Free evaluation not available";
            bool bEnabledDownload = true;

            //ALLOW ANOTHER ATTEMPT LATER
            _trackerFetch = null;

            try
            {
                var response = tracker.Result;

                if (response?.StatusCode == "SUCESS")
                {
                    if (!string.IsNullOrEmpty(response.License))
                    {
                        // Success requires a positive count from AddCertificate; only then is the
                        // link hidden and the message changed.
                        if (_licenseService.Licenses.AddCertificate(response.License) > 0)
                        {
                            strMessage = "Enjoy";
                            bEnabledDownload = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors keep the failure defaults set above.
                AppLog.Output.WriteError("Online License check", $"Online License Fetch", ex);
            }

            EvalMessage = strMessage;
            ShowDownloadEvalLink = bEnabledDownload;

            RaisePropertyChanged(nameof(ShowOnlineActivity));
            CommandManager.InvalidateRequerySuggested();
        }

        //------------------------------------------------------------------
        // NAVIGATE COMMANDS 
        //------------------------------------------------------------------
        private void ActionNavigateExternal(object objParams)
        {
            // A parameter that is not a string becomes null before translation, and nothing is
            // sent when the translated path is null or empty.
            string strParam = objParams as string;

            string strLinkPath = AppLicenses.TranslateLinkCode(strParam);

            if (!string.IsNullOrEmpty(strLinkPath))
            {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(strLinkPath));
            }
        }

        //------------------------------------------------------------------
        private bool CanNavigateExternal(object obj)
        {
            // The command stays disabled until the base class exposes both a product and a primary
            // license.
            if (AppProduct == null)
                return (false);

            if (AppLicenses.PrimaryLicense == null)
                return (false);

            return (true);
        }

        //------------------------------------------------------------------
        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            // Every tick advances the message panel, whether or not a check is started.
            _messagePanel.ShowNextMessage();

            // If a check never gets a response, _trackerCheck stays set and no further check
            // starts; after four non-success responses, the fifth check is the last.
            if (_checkAttempts < 5)
            {
                if (_trackerCheck == null)
                {
                    _checkAttempts++;
                    // The check callback clears _trackerCheck, and that is what lets a later tick
                    // retry.
                    _trackerCheck = _appOnlineService.StartEvaluationLicenseCheck(ProcessEvaluationCheck);

                    RaisePropertyChanged(nameof(ShowOnlineActivity));
                }
            }
        }

        /// <summary>
        /// Delegate types that carry the tracker through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void Delegate_ProcessEvaluationCheck(ITracker<EvaluationCheckResponse> tracker);
        private delegate void Delegate_ProcessEvaluationFetch(ITracker<EvaluationFetchResponse> tracker);
    }
}
