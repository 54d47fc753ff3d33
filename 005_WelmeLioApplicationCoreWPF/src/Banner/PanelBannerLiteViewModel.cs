/*
 * Drives the lite banner: a dispatcher timer rotates the message panel and polls an online
 * evaluation check, after which the user can fetch an evaluation license that is added to the
 * license service. Online calls return trackers whose callbacks arrive through
 * ProcessEvaluationCheck and ProcessEvaluationFetch, which queue the Sync_ methods on the UI
 * dispatcher to update EvalMessage, ShowDownloadEvalLink and ShowOnlineActivity. A non-null
 * tracker field marks a request in flight, blocks a second request of the same kind and shows
 * activity; the Sync_ methods clear it before reading the result.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF.Banner.Helper;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Internal.Descriptor.API.Model;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;

namespace WelmeLio.ApplicationCore.WPF.Banner
{
  public class PanelBannerLiteViewModel : BaseComponentViewModel, IMessageBanner
  {
    private readonly IAppOnlineInteractiveService _appOnlineService;
    private readonly IAppLicenseService _licenseService;
    private string _strLiteMessage = string.Empty;
    private string _strEvalMessage = string.Empty;
    private bool _showDownloadEvalLink;
    private WelmeLio.Core.Architecture.Interface.ITracker<EvaluationCheckResponse> _trackerCheck;
    /// <summary>
    /// Counts checks started; the timer stops starting them at 5, and a successful check sets it to
    /// 10 to end polling.
    /// </summary>
    private int _checkAttempts;
    private WelmeLio.Core.Architecture.Interface.ITracker<EvaluationFetchResponse> _trackerFetch;
    private readonly MessagePanelModel _messagePanel;
    private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

    #region Constructor / Destructor

    public PanelBannerLiteViewModel()
    {
      _appOnlineService = ApplicationInstance.Current.Services.Locate<IAppOnlineInteractiveService>();
      _licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
      _messagePanel = new MessagePanelModel();

      // In the designer no timer runs, so no online check is started.
      if (!EnvironmentHelper.InDesignMode())
      {
        _timerUpdate.Tick += _timerUpdate_Tick;
        // The first tick comes after 250 ms; the tick handler later lengthens the interval.
        _timerUpdate.Interval = TimeSpan.FromMilliseconds(250);
        _timerUpdate.IsEnabled = true;
      }
    }

    protected override void DisposeObject()
    {
      // Mirrors the constructor so the handler is detached only where it was attached.
      if (!EnvironmentHelper.InDesignMode())
      {
        _timerUpdate.Tick -= _timerUpdate_Tick;
        _timerUpdate.IsEnabled = false;
      }

      base.DisposeObject();
    }

    #endregion Constructor / Destructor

    public MessagePanelModel MessagePanel => _messagePanel;

    public string CompanyName => AppEnvironment.CompanyName;

    public string ProductName => AppEnvironment.ProductName;

    public string LiteMessage
    {
      get => _strLiteMessage;
      set
      {
        // HaveLiteMessage is derived from the same field, so it is raised together with
        // LiteMessage; BannerHelper.UpdateBannerMessage sets this through IMessageBanner.
        if (SetAndNotify(ref _strLiteMessage, value))
        {
          RaisePropertyChanged("LiteMessage");
          RaisePropertyChanged("HaveLiteMessage");
        }
      }
    }

    public bool HaveLiteMessage => !string.IsNullOrEmpty(_strLiteMessage);

    public string EvalMessage
    {
      get => _strEvalMessage;
      set
      {
        if (SetAndNotify(ref _strEvalMessage, value))
        {
          RaisePropertyChanged("EvalMessage");
          RaisePropertyChanged("HaveEvalMessage");
        }
      }
    }

    public bool HaveEvalMessage => !string.IsNullOrEmpty(_strEvalMessage);

    /// <summary>
    /// True while a check or a fetch tracker is held; raised by hand each time one is set or
    /// cleared.
    /// </summary>
    public bool ShowOnlineActivity => _trackerCheck != null || _trackerFetch != null;

    public bool ShowDownloadEvalLink
    {
      get => _showDownloadEvalLink;
      set => SetAndNotify(ref _showDownloadEvalLink, value);
    }

    public RelayCommand CommandDownloadEval => _rcDownloadEval ?? (_rcDownloadEval = new RelayCommand(ActionDownloadEval, CanDownloadEval));
    private RelayCommand _rcNavigateExternal;
    private RelayCommand _rcDownloadEval;

    public RelayCommand CommandNavigateExternal => _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal, CanNavigateExternal));

    #region CommmandActions

    private void ActionDownloadEval(object objParams)
    {
      // A second request while a fetch is in flight is ignored.
      if (_trackerFetch != null)
        return;

      _trackerFetch = _appOnlineService.StartEvaluationLicenseFetch(ProcessEvaluationFetch);

      RaisePropertyChanged("ShowOnlineActivity");
    }

    private bool CanDownloadEval(object obj)
    {
      if (_trackerFetch != null)
        return false;

      return ShowDownloadEvalLink;
    }

    private void ActionNavigateExternal(object objParams)
    {
      string tag = objParams as string;

      string strLink = AppLicenses.TranslateLinkCode(tag);
      if (!string.IsNullOrEmpty(strLink))
        ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(strLink));
    }

    private bool CanNavigateExternal(object obj)
    {
      // Enabled only when there is a product and a primary license.
      if (AppProduct == null)
        return false;

      return AppLicenses.PrimaryLicense != null;
    }

    #endregion CommmandActions

    private delegate void Delegate_ProcessEvaluationCheck(WelmeLio.Core.Architecture.Interface.ITracker<EvaluationCheckResponse> tracker);

    private void ProcessEvaluationCheck(WelmeLio.Core.Architecture.Interface.ITracker<EvaluationCheckResponse> tracker)
    {
      Delegate_ProcessEvaluationCheck del = Sync_ProcessEvaluationCheck;
      // The tracker callback may arrive on another thread, so the update is queued on the
      // application dispatcher; BeginInvoke returns without waiting.
      Application.Current.Dispatcher.BeginInvoke(del, tracker);
    }

    // Manage the response of a check request 
    private void Sync_ProcessEvaluationCheck(WelmeLio.Core.Architecture.Interface.ITracker<EvaluationCheckResponse> tracker)
    {
      string strMsg = null;
      bool showDlnLink = false;

      // Cleared first so a failed or unsuccessful check lets the next tick start another, up to
      // the attempt limit.
      _trackerCheck = null;
      try
      {
        var response = tracker.Result;

        if (response?.StatusCode == "SUCESS")
        {
          // With neither date set, the message uses DaysAvailable and offers the download link.
          if (string.IsNullOrEmpty(response.DateIssued) && string.IsNullOrEmpty(response.DateExpires))
          {
            strMsg = "Free " + response.DaysAvailable + " day Pro version available";
            showDlnLink = true;
          }
          else
          {
            if (DateTimeOffset.TryParse(response.DateExpires, out var expires))
            {
              // Days are rounded away from zero: expiry 2.6 days ahead gives 3 and an offer;
              // expiry 4.5 days past gives -5, shown as ended 5 days ago.
              var duration = (int)Math.Round((expires - DateTimeOffset.Now).TotalDays, MidpointRounding.AwayFromZero);
              if (expires > DateTimeOffset.Now)
              {
                strMsg = $"Free {duration} day Pro Version available";
                showDlnLink = true;
              }
              else
              {
                strMsg = $"Evaluation ended {Math.Abs(duration)} days ago";
              }
            }

            // Reached when DateExpires does not parse.
            if (string.IsNullOrEmpty(strMsg))
              strMsg = "Evaluation already claimed";
          }

          _checkAttempts = 10;
        }
      }
      catch (Exception ex)
      {
        AppLog.Output.WriteError("Online License check", "Online License Check", ex);
        strMsg = "Free evaluation not available";
      }

      // A non-success response without an exception leaves strMsg null, which clears EvalMessage
      // and makes HaveEvalMessage false.
      EvalMessage = strMsg;
      ShowDownloadEvalLink = showDlnLink;
      RaisePropertyChanged("ShowOnlineActivity");
      // Makes WPF requery CanExecute so the download command sees the new ShowDownloadEvalLink and
      // the cleared tracker.
      CommandManager.InvalidateRequerySuggested();
    }

    private delegate void Delegate_ProcessEvaluationFetch(WelmeLio.Core.Architecture.Interface.ITracker<EvaluationFetchResponse> tracker);

    private void ProcessEvaluationFetch(WelmeLio.Core.Architecture.Interface.ITracker<EvaluationFetchResponse> tracker)
    {
      Delegate_ProcessEvaluationFetch del = Sync_ProcessEvaluationFetch;
      Application.Current.Dispatcher.BeginInvoke(del, tracker);
    }

    // Manage the response of a fetch request 
    private void Sync_ProcessEvaluationFetch(WelmeLio.Core.Architecture.Interface.ITracker<EvaluationFetchResponse> tracker)
    {
      // The defaults describe failure and keep the link shown so the user can try again.
      string strMsg = "Free evaluation not available";
      bool showDlnLink = true;

      _trackerFetch = null;
      try
      {
        var response = tracker.Result;

        // Success needs the status, a non-empty license and AddCertificate reporting more than
        // zero.
        if (response?.StatusCode == "SUCESS"
            && !string.IsNullOrEmpty(response.License)
            && _licenseService.Licenses.AddCertificate(response.License) > 0)
        {
          strMsg = "Enjoy";
          showDlnLink = false;
        }
      }
      catch (Exception ex)
      {
        AppLog.Output.WriteError("Online License check", "Online License Fetch", ex);
      }

      EvalMessage = strMsg;
      ShowDownloadEvalLink = showDlnLink;
      RaisePropertyChanged("ShowOnlineActivity");
      CommandManager.InvalidateRequerySuggested();
    }

    private void _timerUpdate_Tick(object sender, EventArgs e)
    {
      // Once the panel reports showing a message, ticks slow to 6.5 s; until then they stay at 250
      // ms.
      if (_messagePanel.ShowNextMessage())
        _timerUpdate.Interval = TimeSpan.FromMilliseconds(6500);

      // A check starts only when none is in flight and fewer than 5 have been started.
      if ((_checkAttempts < 5) && (_trackerCheck == null))
      {
        _checkAttempts++;
        _trackerCheck = _appOnlineService.StartEvaluationLicenseCheck(ProcessEvaluationCheck);
        RaisePropertyChanged("ShowOnlineActivity");
      }
    }
  }
}
