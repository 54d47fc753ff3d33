/*
 * View model for a document page that holds one DataDocument and fills its grid from a file loaded
 * in stages. StartLoadFileTableProgressive starts a LoadFileTableProgressiveAction through
 * Background.Messenger, which writes cell packets into a CellPacketQueue. Row callbacks post
 * SyncDataReceived to the dispatcher, which moves packets into the document table through a
 * CellReceiver in short time slices. The completion callback is also posted to the dispatcher; it
 * drains the queue, marks the load complete or incomplete, reports any error, and discards the
 * queue and receiver. The tracker held in TaskDocumentExchange marks the current load, and
 * callbacks that carry any other tracker are ignored.
 */
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataApp.Shared.Engine.Helper;
using DataApp.Shared.Engine.InputStream;
using DataStream.WPFGUI.Actions;
using DataStream.WPFGUI.WindowView.Main.Interface;
using DataStream.WPFGUI.WindowView.Main.Page.Document.Model;
using DataStream.WPFGUI.WindowView.Main.Page.Document.Shared;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.FontManagment.Model;
using WelmeLio.Core.WPFGUI.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace DataStream.WPFGUI.WindowView.Main.Page.Document
{
  /// <summary>
  /// Holds at most one DataDocument at a time; replacing or clearing it disposes the previous one.
  /// </summary>
  public class PageDocumentModel
    : BaseComponentViewModel, IStreamPageDocument
  {
    private IDocumentContainer _documentContainer;
    private DataDocument _dataDocument;
    /// <summary>
    /// Tracker of the running load, or null when idle. IsProcessing reports this, and the
    /// dispatcher callbacks compare against it to skip stale work.
    /// </summary>
    private ITracker _taskDocumentExchange;
    /// <summary>
    /// The constructor replaces this at once through Page_UpdateTitle.
    /// </summary>
    private string _strInstanceTitle = "New Document";
    private readonly GridViewModel _viewGridModel = new GridViewModel();
    private FontInfo _gridMainFontInfo = new FontInfo();
    /// <summary>
    /// Once enabled it ticks every 100 ms; the tick only clears _updateStatus.
    /// </summary>
    private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
    private bool _updateStatus = true;
    /// <summary>
    /// Each StartLoadFileTableProgressive creates a new queue and receiver, and completion sets
    /// both back to null.
    /// </summary>
    private CellPacketQueue _cellPacketQueue;
    private CellReceiver _cellReceiver;
    /// <summary>
    /// True while a SyncDataReceived call is queued or rescheduling itself, so that row callbacks
    /// post at most one at a time.
    /// </summary>
    private bool _pumpPending;

    public PageDocumentModel(ZoneBase modelZone) : base(modelZone)
    {
      Page_UpdateTitle();
      RefreshSettings();

      // The timer is wired only outside design mode, and DisposeObject unwires it under the same
      // check.
      if (!InDesignMode())
      {
        _timerUpdate.Tick += _timerUpdate_Tick;
        _timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
        _timerUpdate.IsEnabled = false;
      }
    }

    protected override void DisposeObject()
    {
      // Clearing the tracker first means pending data and completion callbacks for this load fail
      // their tracker comparison and return.
      TaskDocumentExchange = null;

      if (!InDesignMode())
      {
        _timerUpdate.Tick -= _timerUpdate_Tick;
        _timerUpdate.IsEnabled = false;
      }

      // Going through the setter disposes the document and detaches the grid.
      DataDocument = null;

      base.DisposeObject();
    }

    protected override void OnZoneChanging()
    {
      if (Zone != null)
      {
        // Unregisters from the old zone before the base class switches zones; the new zone's
        // registry gets this page in OnZoneChanged.
        Zone.Mediator.UnRegister(this);
        _documentContainer = null;
      }

      base.OnZoneChanging();
    }

    protected override void OnZoneChanged()
    {
      if (Zone != null)
      {
        Zone.Registery.Add(this);
      }

      base.OnZoneChanged();
    }


    #region View Model

    public string Class
    {
      get { return "Document"; }
    }

    public string Title
    {
      get { return _strInstanceTitle; }
      set { SetAndNotify(ref _strInstanceTitle, value); }
    }

    public string Name
    {
      get
      {
        if (_dataDocument == null)
        {
          return null;
        }

        return _dataDocument.Name;
      }
    }

    public string FileName
    {
      get
      {
        if (_dataDocument == null)
        {
          return null;
        }

        return _dataDocument.FileName;
      }
    }


    public bool ShowClose
    {
      get { return true; }
    }

    public Constant.StorageState? StorageStatus
    {
      get { return _dataDocument?.StorageStatus; }
    }

    public IDocumentContainer DocumentContainer
    {
      get { return _documentContainer; }
    }

    public DataDocument DataDocument
    {
      get { return _dataDocument; }
      // Detaches the grid before disposing the old document, then attaches this page to the grid
      // only if the new value is non-null. HaveDocument is raised as well because it is derived
      // from this field.
      private set
      {
        if (!Equals(_dataDocument, value))
        {
          if (_dataDocument != null)
          {
            _viewGridModel.PageDocument = null;
            _dataDocument.Dispose();
            _dataDocument = null;
          }

          _dataDocument = value;

          if (_dataDocument != null)
          {
            _viewGridModel.PageDocument = this;
          }

          RaisePropertyChanged(nameof(DataDocument));
          RaisePropertyChanged(nameof(HaveDocument));
          Page_UpdateTitle();
        }
      }
    }

    public GridViewModel GridView
    {
      get { return _viewGridModel; }
    }

    public FontInfo GridMainFontInfo
    {
      get { return _gridMainFontInfo; }
      set { SetAndNotify(ref _gridMainFontInfo, value); }
    }

    public bool HaveDocument
    {
      get { return _dataDocument != null; }
    }

    public bool IsProcessing
    {
      get { return _taskDocumentExchange != null; }
    }

    public ITracker TaskDocumentExchange
    {
      get { return _taskDocumentExchange; }
      private set
      {
        if (!Equals(_taskDocumentExchange, value))
        {
          if (_taskDocumentExchange != null)
          {
            _taskDocumentExchange = null;
          }

          _taskDocumentExchange = value;

          RaisePropertyChanged(nameof(TaskDocumentExchange));
        }
      }
    }

    /// <summary>
    /// Sets the flag and enables the timer; the tick clears the flag but leaves the timer running.
    /// </summary>
    public void UpdateStatus()
    {
      _updateStatus = true;
      _timerUpdate.IsEnabled = true;
    }

    public void ShowGuide()
    {
    }

    public bool Document_HasChanged()
    {
      return false;
    }

    public bool Document_Save()
    {
      return false;
    }

    public bool Document_CanSave()
    {
      return false;
    }

    public bool Document_SaveAs()
    {
      return false;
    }

    public bool Document_CanSaveAs()
    {
      return false;
    }

    public void Document_Close()
    {
      // The setter disposes the document, so memory cleanup runs after it has been released.
      DataDocument = null;
      AppEnvironment.StartMemoryCleanup();
    }

    #endregion View Model

    #region Functions

    /// <summary>
    /// Builds the page in the given zone, opens the file and starts an append-mode load. It returns
    /// before any rows arrive.
    /// </summary>
    public static PageDocumentModel Document_Open(ZoneArea zoneArea, string strFileName)
    {
      PageDocumentModel result = new PageDocumentModel(zoneArea);
      result.DataDocument = DataDocument.FromFile(strFileName);
      result.Page_UpdateTitle();

      result.StartLoadFileTableProgressive(false);
      return result;
    }

    public void UpdateTitle()
    {
      Page_UpdateTitle();
    }

    public void Document_Reload()
    {
      // Reload uses Mode.Append and Refresh uses Mode.Refresh; both use the same default CSV
      // settings.
      StartLoadFileTableProgressive(false);
    }

    public void Document_Refresh()
    {
      StartLoadFileTableProgressive(true);
    }

    public void RefreshSettings()
    {
      GridMainFontInfo = General.FontRead(AppFacilities.UserSettings, "Appearance/GridMain/Font");
    }

    /// <summary>
    /// Processor special update
    /// </summary>
    private void _timerUpdate_Tick(object sender, EventArgs e)
    {
      if (_updateStatus)
      {
        _updateStatus = false;
      }
    }

    private void Processor_TaskStarting(Background sender, WelmeLio.Core.Architecture.Events.TaskEventEventArgs args)
    {
      Action<WelmeLio.Core.Architecture.Events.TaskEventEventArgs> value = Processor_TaskStartingSync;
      Application.Current.Dispatcher.BeginInvoke(value, new object[] { args });
    }

    private void Processor_TaskStartingSync(WelmeLio.Core.Architecture.Events.TaskEventEventArgs args)
    {
    }

    private void Processor_TaskComplete(Background sender, WelmeLio.Core.Architecture.Events.TaskEventEventArgs args)
    {
    }

    /// <summary>
    /// Needs a non-null _dataDocument because the receiver and file adaptor read from it. Starting
    /// a new load replaces the tracker, so callbacks from an earlier load are then ignored.
    /// </summary>
    private void StartLoadFileTableProgressive(bool refresh)
    {
      // Default CSV configuration and exchange options are used on every load.
      IConfiguration configuration = ConfigurationExtensions.CreateDefault_LoadCSV();
      ExchangeOptionsCSV exchangeOptions = ExchangeOptionsCSV.Default();

      _cellPacketQueue = new CellPacketQueue();
      _cellReceiver = new CellReceiver(
        _dataDocument.DocumentTable,
        refresh ? CellReceiver.Mode.Refresh : CellReceiver.Mode.Append);

      LoadFileTableProgressiveParams parameters = new LoadFileTableProgressiveParams()
      {
        Source = _dataDocument.CreateFileAdaptor(_dataDocument.FileName, exchangeOptions, configuration),
        Target = _cellPacketQueue,
        CallbackRowUpdate = AsyncDataReceived
      };

      TaskDocumentExchange = Background.Messenger.Start<LoadFileTableProgressiveAction, LoadFileTableProgressiveParams,
        LoadFileTableProgressiveResult>(parameters, AsyncLoadFileTableProgressiveComplete);
      // The document enters its loading state only after the tracker is stored.
      _dataDocument.LoadBegin();
      RaisePropertyChanged(nameof(StorageStatus));
    }

    /// <summary>
    /// Only posts work to the dispatcher and does not touch the grid itself.
    /// </summary>
    private void AsyncDataReceived(ITracker tracker)
    {
      // Coalesce: only one Pump Invoke in flight at a time. The UI pump drains
      // the queue completely on each pass before clearing the flag.
      if (_pumpPending)
      {
        return;
      }

      _pumpPending = true;
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
        SyncDataReceived, tracker);
    }

    private void AsyncLoadFileTableProgressiveComplete(ITracker<LoadFileTableProgressiveResult> tracker)
    {
      Application.Current.Dispatcher.BeginInvoke(
        SyncLoadFileTableProgressiveComplete, tracker);
    }

    private void SyncDataReceived(ITracker tracker)
    {
      if (_cellReceiver == null)
      {
        return;
      }

      if (_dataDocument == null || TaskDocumentExchange != tracker)
      {
        // Document closed or replaced; stop pumping.
        return;
      }

      bool wasEmpty = false;

      try
      {
        // Read before processing, so columns are auto-sized only after the slice that first fills
        // an empty table.
        wasEmpty = _dataDocument.DocumentTable.Rows.Count == 0;

        // Grid notifications are held for the whole slice, and the finally block always releases
        // them.
        _viewGridModel.HoldNotify();

        // Bounded time slice keeps the UI yielding to input. The Background action
        // sustains production; if the queue stays non-empty we reschedule at Background
        // priority, which the dispatcher interleaves with other input/render work.
        bool haveMore = _cellReceiver.ProcessQueue(_cellPacketQueue, TimeSpan.FromMilliseconds(85));

        // If the slice ends with packets still queued, the call posts itself again with the same
        // tracker and keeps _pumpPending set. For example, a backlog needing about 300 ms takes
        // four 85 ms passes. An empty queue clears the flag so the next row callback can post
        // again.
        if (haveMore)
        {
          Application.Current.Dispatcher.BeginInvoke(
            DispatcherPriority.Background,
            SyncDataReceived,
            tracker);
        }
        else
        {
          _pumpPending = false;
        }
      }
      finally
      {
        _viewGridModel.ReleaseNotify();

        if (wasEmpty)
        {
          _viewGridModel?.AutoSizeColumns(false);
        }
      }

      // Sets the status flag and enables the timer after each slice.
      UpdateStatus();
    }

    private void SyncLoadFileTableProgressiveComplete(ITracker<LoadFileTableProgressiveResult> tracker)
    {
      if (_dataDocument == null || TaskDocumentExchange != tracker)
      {
        // A different document closed, we no longer know about this completion or are not up to date.
        return;
      }

      // Cleared before the final drain, so a SyncDataReceived still queued sees a different
      // tracker and returns.
      TaskDocumentExchange = null;
      _pumpPending = false;

      try
      {
        ConfigurationCSV configuration = null;

        _viewGridModel.HoldNotify();

        // Drain whatever's left in the queue synchronously to avoid
        // a race where the final partial chunk lands after we remove our state.
        _cellReceiver.ProcessQueue(_cellPacketQueue, null);
        LoadFileTableProgressiveResult result = tracker.Result;
        // A LoadTime of 2500 ms gives 2.5 seconds here.
        double seconds = result.LoadTime.TotalMilliseconds / 1000d;

        if (!tracker.IsCancelled())
        {
          // Partial-loads leave _documentTable with placeholder column definitions.
          // Only update the new configuration for operations that replaced data,
          var addMode = _cellReceiver.AddMode;
          if (addMode == CellReceiver.Mode.Append || addMode == CellReceiver.Mode.Refresh)
          {
            // The "as" cast gives null when the result holds another configuration type, and
            // LoadComplete then receives null.
            configuration = result.Configuration as ConfigurationCSV;
          }

          _dataDocument.LoadComplete(configuration);
        }
        else
        {
          _dataDocument.LoadIncomplete();
        }
      }
      catch (Exception e)
      {
        // Any failure during the drain or completion marks the load incomplete. The innermost
        // exception is then used for the message.
        _dataDocument.LoadIncomplete();
        e = e.GetInnerException();
        string strMessage;

        // An oversized cell gets a message that points to delimiter settings; other errors are
        // logged and their text is shown.
        if (e is MaxCellSizeException mce)
        {
          strMessage = string.Format("While opening the document a cell of {0} characters was encountered, which is over the maximum size.\n\nThis is often due to incorrectly configured or detected delimiters. Please check the Data Profiles and try again.", mce.Size);
        }
        else
        {
          strMessage = "The following error occurred opening the Document: '" + e.Message + "'.";
          AppLog.Output.WriteError("Load document", e);
        }

        MsgShowMessage msgShowMessage = new MsgShowMessage()
        {
          IconType = MessageIconType.Error,
          Name = "Open Error",
          Message = strMessage
        };

        // The error is sent through the application zone's mediator, not this page's zone.
        ZoneApplication.Current.Mediator.SendOne(this, msgShowMessage);
      }
      finally
      {
        // Runs even after an error, so any later SyncDataReceived stops at its null-receiver
        // check.
        _cellReceiver = null;
        _cellPacketQueue = null;
        _viewGridModel.ReleaseNotify();
      }

      // The timer is enabled again and the status, storage state and title are refreshed after the
      // load.
      _timerUpdate.IsEnabled = true;
      UpdateStatus();
      RaisePropertyChanged(nameof(StorageStatus));
      Page_UpdateTitle();
      AppEnvironment.StartMemoryCleanup();
    }

    /// <summary>
    /// Gives "No Document" when nothing is loaded; changed is always false here, so MakeFileTitle
    /// never marks the title as modified.
    /// </summary>
    private void Page_UpdateTitle()
    {
      string title = "No Document";
      bool changed = false;

      if (_dataDocument != null)
      {
        title = _dataDocument.Name;
      }

      Title = title.MakeFileTitle(changed);
    }

    #endregion Functions
  }
}
