/*
 * Runs the main window. It creates its own zone under the application zone, registers itself there
 * as the document container, and starts on the instruction panels. A command naming an operation
 * builds a fresh definition, seeds it from the shared defaults and swaps in that operation's pair
 * of panels, disposing the previous pair. Starting an operation wraps its executor in a handle,
 * queues it on the shared job manager, lists the handle and posts a notification, which switches
 * the update timer on. Each tick checks the handles and purges old notifications.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataApp.Shared.Engine.Helper;
using DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit;
using DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.Params;
using DataTools.Engine.Operation.Definition;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.Engine.Operation.Interface;
using DataTools.WPFGUI.Contract;
using DataTools.WPFGUI.Model;
using DataTools.WPFGUI.WindowView.Main.Constant;
using DataTools.WPFGUI.WindowView.Main.Interface;
using DataTools.WPFGUI.WindowView.Main.Notification.MessageBar;
using DataTools.WPFGUI.WindowView.Main.Notification.Model;
using DataTools.WPFGUI.WindowView.Main.PanelEdit;
using DataTools.WPFGUI.WindowView.Main.PanelOperation;
using DataTools.WPFGUI.WindowView.Options;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.EntityRelationship.Service;
using WelmeLio.Core.MVVM.Helper;
using NotificationTiming = DataTools.WPFGUI.WindowView.Main.Notification.Constants.VisualTiming;

namespace DataTools.WPFGUI.WindowView.Main
{
  /// <summary>
  /// Main window model: the operation being edited (its operation and edit panels), the operations
  /// queued for processing, and the notifications about them. A timer polls the queued operations
  /// while any notification or operation is showing.
  /// </summary>
  public class WindowMainModel : BaseCoreViewModel, IDocumentContainer
  {
    /// <summary>
    /// These are the notifications on show; each tick purges them by age.
    /// </summary>
    private readonly NotificationCollection _notifications = new NotificationCollection();
    /// <summary>
    /// Every notification is also inserted here at index 0, so the history runs newest first.
    /// PargeExtra then trims it.
    /// </summary>
    private readonly NotificationHistory _notificationHistory = new NotificationHistory();
    /// <summary>
    /// Handles of queued operations. Each tick checks their status, and the stop command cancels
    /// through them.
    /// </summary>
    private readonly OperationHandleCollection _operationHandles = new OperationHandleCollection();
    /// <summary>
    /// One report object is reused for every status check.
    /// </summary>
    private readonly StatusReport _statusReport = new StatusReport();
    private readonly MessageBarHostModel _messageBarHost = new MessageBarHostModel();
    /// <summary>
    /// A dispatcher timer, so its ticks run on the UI thread and can change the collections and
    /// requery the commands directly.
    /// </summary>
    private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
    private IDataToolsResourceService _sharedResource;
    /// <summary>
    /// The definition behind the shown panels. It is null on the instruction page, which keeps the
    /// start command disabled.
    /// </summary>
    private OperationDefinition_Base _operationCurrent;
    private IPanelOperation _panelOperation;
    private IPanelCenter _panelCenter;
    private bool _showMessageHistory;

    private RelayCommand _cmdMessageBarClose;
    private RelayCommand _cmdShowInstruction;
    private RelayCommand _cmdShowOperation;
    private RelayCommand _cmdOperationStart;
    private RelayCommand _cmdOperationStop;
    private RelayCommand _cmdDataProfilesEdit;
    private RelayCommand _cmdOptions;
    private RelayCommand _cmdAbout;
    private RelayCommand _cmdCheckNetwork;
    private RelayCommand _cmdCheckVersion;
    private RelayCommand _cmdManageLicenses;

    public WindowMainModel()
      : base(new ZoneArea(ZoneApplication.Current))
    {
      // The panels find this window through the zone as their document container.
      Zone.Registery.Set<IDocumentContainer>(this);

      // The timer only gets its interval and handler here; it stays off until the first
      // notification turns it on.
      _timerUpdate.Interval = TimeSpan.FromMilliseconds(NotificationTiming.TIME_SHOW_TASKS);
      _timerUpdate.Tick += _timerUpdate_Tick;

      // The constructor sets the instruction panels, so the window always opens with a centre
      // panel.
      ShowInstruction();
    }

    protected override void DisposeObject()
    {
      // The timer is stopped and unhooked first, so no tick runs while the panels and collections
      // are torn down.
      _timerUpdate.IsEnabled = false;
      _timerUpdate.Tick -= _timerUpdate_Tick;
      // Passing nulls disposes the shown panels through SetPanels and leaves no operation current.
      SetPanels(null, null, null);
      // Disposing the host disposes whatever bar item it still holds.
      _messageBarHost.Dispose();

      base.DisposeObject();
    }

    #region Properties

    /// <summary>
    /// Located on first use and cached. The start, stop, profile edit and default value paths all
    /// go through it.
    /// </summary>
    public IDataToolsResourceService SharedResources => _sharedResource ?? (_sharedResource = ZoneApplication.Current.Services.Locate<IDataToolsResourceService>());

    public IPanelOperation PanelOperation => _panelOperation;

    public IPanelCenter PanelCenter => _panelCenter;

    public MessageBarHostModel MessageBar => _messageBarHost;

    public NotificationCollection Notifications => _notifications;

    public NotificationHistory NotificationHistory => _notificationHistory;

    public OperationHandleCollection OperationHandles => _operationHandles;

    public bool ShowMessageHistory
    {
      get => _showMessageHistory;
      set => SetAndNotify(ref _showMessageHistory, value);
    }

    #endregion

    #region Commands

    /// <summary>
    /// The command is enabled only while the bar holds an item. Closing the bar disposes that item.
    /// </summary>
    public ICommand CommandMessageBarClose => _cmdMessageBarClose ?? (_cmdMessageBarClose = new RelayCommand(o => _messageBarHost.CloseMessageBar(), o => _messageBarHost.HaveMessage));
    public ICommand CommandShowInstruction => _cmdShowInstruction ?? (_cmdShowInstruction = new RelayCommand(o => ShowInstruction()));

    /// <summary>
    /// The parameter names the operation: split_row, merge_row, merge_column or deduplicate_row.
    /// </summary>
    public ICommand CommandShowOperation => _cmdShowOperation ?? (_cmdShowOperation = new RelayCommand(o => ShowOperation(o as string)));
    /// <summary>
    /// Start needs a current operation whose definition reports it can execute. SetPanels asks WPF
    /// to re-evaluate this after every switch.
    /// </summary>
    public ICommand CommandOperationStart => _cmdOperationStart ?? (_cmdOperationStart = new RelayCommand(ActionOperationStart, o => _operationCurrent != null && _operationCurrent.CanExecute()));
    /// <summary>
    /// Stop is enabled while any handle is processing. The tick requests a requery when that state
    /// changes.
    /// </summary>
    public ICommand CommandOperationStop => _cmdOperationStop ?? (_cmdOperationStop = new RelayCommand(o => _operationHandles.CancelProcess(SharedResources.JobProcessor), o => _operationHandles.IsProcessing));

    public ICommand CommandActionDataProfilesEdit => _cmdDataProfilesEdit ?? (_cmdDataProfilesEdit = new RelayCommand(ActionDataProfilesEdit));

    /// <summary>
    /// The options window edits the default values that new operations start from.
    /// </summary>
    public ICommand CommandActionOptions => _cmdOptions ?? (_cmdOptions = new RelayCommand(o => ZoneApplication.Current.Services.Locate<IViewManagerService>().ShowViewInline<WindowOptionsModel>(null)));

    /// <summary>
    /// The about, network, version and licence commands each pass their message to
    /// Zone.SendOneBubble. This model shows none of those windows itself.
    /// </summary>
    public ICommand CommandActionAbout => _cmdAbout ?? (_cmdAbout = new RelayCommand(o => Zone.SendOneBubble(this, new MsgShowAbout())));
    public ICommand CommandCheckNetwork => _cmdCheckNetwork ?? (_cmdCheckNetwork = new RelayCommand(o => Zone.SendOneBubble(this, new MsgShowCheckNetwork(true))));
    public ICommand CommandCheckVersion => _cmdCheckVersion ?? (_cmdCheckVersion = new RelayCommand(o => Zone.SendOneBubble(this, new MsgShowCheckVersion())));
    public ICommand CommandActionManageLicenses => _cmdManageLicenses ?? (_cmdManageLicenses = new RelayCommand(o => Zone.SendOneBubble(this, new MsgShowManageLicenses())));

    #endregion

    /// <summary>
    /// Closing is never blocked; queued operations are left to the job manager.
    /// </summary>
    public bool ConfirmClose()
    {
      return true;
    }

    public void ShowMessageHistoryPopup(bool visible)
    {
      ShowMessageHistory = visible;
    }

    /// <summary>
    /// Queues the operation on the shared job manager and tracks it in the operation list.
    /// </summary>
    public DataCleanTracker StartProcessing(Type typeSource, IOperationExecutor operationExecutor, string sourceName)
    {
      // The handle wraps the executor and queues it, and the tracker it returns is handed back to
      // the caller.
      var operationHandle = new OperationHandle(operationExecutor);
      DataCleanTracker tracker = operationHandle.QueueTask(SharedResources.JobProcessor);
      // The job manager is asked to run after each task is queued, not once for the whole list.
      SharedResources.JobProcessor.StartProcessing();
      // Once the handle is in the list, the next tick's status check includes it.
      _operationHandles.Add(operationHandle);

      // The notification is attributed to typeSource; the start command passes this model's own
      // type.
      ShowNotification(typeSource, $"'{sourceName}' queued for processing", MessageLevel.Information);
      return tracker;
    }

    private void ActionOperationStart(object objParam)
    {
      // The executor gets ResolveProfile, so it can pick a data profile by file extension from the
      // shared profiles.
      StartProcessing(GetType(), _operationCurrent.CreateExecutor(ResolveProfile), _operationCurrent.Name);
    }

    /// <summary>
    /// The edited profiles replace the shared ones and are saved for the user.
    /// </summary>
    private void ActionDataProfilesEdit(object objParam)
    {
      // The callback gets the edited list. It reloads the same shared collection object instead of
      // replacing it, so every holder of that collection sees the new profiles, and then it saves
      // them through the environment service.
      var parameters = new DataProfileEditParams(SharedResources.DataProfiles, profiles =>
      {
        SharedResources.DataProfiles.Load(profiles.ToList());
        DataProfileHelperLocal.SaveProfiles(AppEnvironment, SharedResources.DataProfiles);
      });
      ZoneApplication.Current.Services.Locate<IViewManagerService>()
        .ShowViewInline<WindowEditDataProfileModel>(null, model => model.Parameters = parameters);
    }

    private DataProfile ResolveProfile(string extension)
    {
      // The lookup searches the current shared profiles, so an edit made through the profile
      // window applies to executors created later.
      return DataProfileHelper.FindFromExtension(SharedResources.DataProfiles, extension);
    }

    private void ShowInstruction()
    {
      // No operation is current on this page, so the start command is disabled.
      SetPanels(null, new OperationPanel_InstructionModel(Zone), new EditPanel_HomeModel(Zone));
    }

    /// <summary>
    /// A new, empty operation of the kind named, with its two panels; unknown names change
    /// nothing.
    /// </summary>
    private void ShowOperation(string operationName)
    {
      // Matching is case-insensitive, so "Split_Row" also matches. A null parameter stays null and
      // matches no case.
      switch (operationName?.ToLower())
      {
        case "split_row":
          {
            // Each case builds the definition first and passes that same instance to both panels,
            // so edits made in either panel land on one definition.
            var operation = StartFromDefaults(new OperationDefinition_SplitRow());
            SetPanels(operation, new OperationPanel_SplitRowModel(Zone, operation), new EditPanel_SplitRowModel(Zone, operation));
            break;
          }
        case "merge_row":
          {
            var operation = StartFromDefaults(new OperationDefinition_MergeRow());
            SetPanels(operation, new OperationPanel_MergeRowModel(Zone, operation), new EditPanel_MergeRowModel(Zone, operation));
            break;
          }
        case "merge_column":
          {
            var operation = StartFromDefaults(new OperationDefinition_MergeColumn());
            SetPanels(operation, new OperationPanel_MergeColumnModel(Zone, operation), new EditPanel_MergeColumnModel(Zone, operation));
            break;
          }
        case "deduplicate_row":
          {
            var operation = StartFromDefaults(new OperationDefinition_DeduplicateRow());
            SetPanels(operation, new OperationPanel_DeduplicateRowModel(Zone, operation), new EditPanel_DeduplicateRowModel(Zone, operation));
            break;
          }
      }
    }

    /// <summary>
    /// A new operation reads its files in the default encoding and cell size of the options.
    /// </summary>
    private T StartFromDefaults<T>(T operation) where T : OperationDefinition_Base
    {
      // The array holds the source delimiters and, for deduplicate-row only, the compare
      // delimiters. For other kinds the cast yields null, and that entry is skipped.
      foreach (TextFileDelimeters delimeters in new[] { operation.DelimitersSourceSource, (operation as OperationDefinition_DeduplicateRow)?.DelimitersCompare })
      {
        if (delimeters == null)
          continue;
        // Only the encoding and the cell size are copied. The separators and the extra-line flag
        // from the defaults are not applied in this method.
        delimeters.Encoding = SharedResources.DefaultValues.Encoding;
        delimeters.MaxCellSize = SharedResources.DefaultValues.MaxCellSize;
      }
      return operation;
    }

    /// <summary>
    /// The panels shown before are disposed.
    /// </summary>
    private void SetPanels(OperationDefinition_Base operation, IPanelOperation panelOperation, IPanelCenter panelCenter)
    {
      (_panelOperation as IDisposable)?.Dispose();
      (_panelCenter as IDisposable)?.Dispose();

      // The old panels were disposed above, before these fields take the new values.
      _operationCurrent = operation;
      _panelOperation = panelOperation;
      _panelCenter = panelCenter;

      RaisePropertyChanged(nameof(PanelOperation));
      RaisePropertyChanged(nameof(PanelCenter));
      // Commands such as start depend on the current operation, so WPF is asked to re-query their
      // CanExecute.
      CommandManager.InvalidateRequerySuggested();
    }

    private void ShowNotification(Type typeSource, string message, MessageLevel messageLevel)
    {
      var notification = new NotificationMessage(typeSource, message, messageLevel);
      // The same message object goes both to the list on show and to the front of the history.
      _notifications.Messages.Add(notification);
      _notificationHistory.Insert(0, notification);
      _notificationHistory.PargeExtra();
      // Turning the timer on here is what restarts polling after the timer stopped itself.
      _timerUpdate.IsEnabled = true;
    }

    /// <summary>
    /// Stops itself once no operation is active and no notification is left to show; the commands
    /// are looked at again when processing starts or stops.
    /// </summary>
    private void _timerUpdate_Tick(object sender, EventArgs e)
    {
      // The state is captured before CheckStatus, so a change in processing state during this tick
      // can be detected.
      bool wasProcessing = _operationHandles.IsProcessing;
      _operationHandles.CheckStatus(_statusReport);
      // Messages and warnings are purged with separate keep times, then task notices with a keep
      // time of their own.
      _notifications.PurgeOldMessages(NotificationTiming.TIME_KEEP_MESSAGES, NotificationTiming.TIME_KEEP_WARNINGS);
      _notifications.PurgeOldTasks(NotificationTiming.TIME_KEEP_TASKS);

      if (wasProcessing != _operationHandles.IsProcessing)
        CommandManager.InvalidateRequerySuggested();

      // Both conditions are read after the purges, so the tick that removes the last notification
      // also stops the timer.
      if (!_operationHandles.IsProcessing && !_notifications.ShowNotifications)
      {
        _timerUpdate.IsEnabled = false;
        CommandManager.InvalidateRequerySuggested();
      }
    }
  }
}
