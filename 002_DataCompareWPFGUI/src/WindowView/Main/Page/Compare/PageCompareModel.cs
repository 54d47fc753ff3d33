/*
 * Controls a page with a left and a right side, each showing a document panel or a start panel,
 * plus their comparison, the activity panels and a message history. Opening or closing a document
 * goes through SetPanel, which first ends any comparison. Comparisons run on the private
 * Background processor and are installed on the UI thread by CompareComplete, which starts a
 * difference summary on the AnalysisManager. Commands run through StartCommandAction or
 * ProcessCommandAction, with ApplyRefresh redrawing after. The running task and the exchange
 * counter make IsProcessing, which stops Document_Open, Documents_Save, comparisons,
 * StartCommandAction and new activity panels while busy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataCompare.Engine.Actions.AsyncView;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Model;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Manager;
using DataCompare.Engine.Contract;
using DataCompare.Engine.Document;
using DataCompare.Engine.Document.Compare;
using DataCompare.Engine.Document.Compare.Model;
using DataCompare.Engine.Document.Constant;
using DataCompare.Engine.Document.DocumentView;
using DataCompare.WPFGUI.Mapper;
using DataCompare.WPFGUI.Messages;
using DataCompare.WPFGUI.Messages.Constant;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Control;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Notification.Model;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Model;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityFixed;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WPFGUI.FontManagment.Model;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Compare
{
    /// <summary>
    /// A page holding a left and a right document, the comparison between them, and the activity
    /// panels working on them. Commands run against the current side through ActionContext, and
    /// their undo records go to the document they changed.
    /// </summary>
    public class PageCompareModel : BaseComponentViewModel, IPageCompare
    {
        private readonly IPageContainer _pageContainer;
        /// <summary>
        /// Runs comparisons and async commands off the UI thread; it is disposed after the panels
        /// in DisposeObject.
        /// </summary>
        private readonly Background _processor = Background.CreatePrivate();
        /// <summary>
        /// Runs the difference summary; starting one abandons any summary still running.
        /// </summary>
        private readonly AnalysisManager _analysisManager = new AnalysisManager();
        private readonly ActivityPanelModelCollection _activityPanels = new ActivityPanelModelCollection();
        private readonly NotificationHistory _messageHistory = new NotificationHistory();
        private readonly Popup_MessageHistoryModel _messageHistoryModel;
        private readonly NameValueBagObject _panelExchange = new NameValueBagObject();
        private readonly FontInfo _gridMainFontInfo = new FontInfo();
        private readonly FontInfo _cellEditFontInfo = new FontInfo();

        private IDocumentPanel _panelLeft;
        private IDocumentPanel _panelRight;
        private DocumentSide _documentSide = DocumentSide.Left;
        private DocumentCompare _compareDocument;
        /// <summary>
        /// Kept after a comparison for its recorded sort indexes, which ClearDocumentCompare uses
        /// to put each side's rows back.
        /// </summary>
        private CompareDocumentsResult _compareResult;
        private DifferenceSummary _diffSummary;
        private IActivityPanel _panelCurrent;
        /// <summary>
        /// The one outstanding comparison or async command; completion handlers clear it only if it
        /// is still the same tracker.
        /// </summary>
        private ITracker _taskRunning;
        /// <summary>
        /// Number of document reads or writes under way; above zero the page is busy.
        /// </summary>
        private int _exchangeCount;
        private bool _closePending;
        private bool _activityPanelCollapsed;
        /// <summary>
        /// 200 device-independent pixels until the user resizes it.
        /// </summary>
        private GridLength _activityPanelHeight = new GridLength(200);

        public PageCompareModel(IPageContainer pageContainer)
            : base(pageContainer)
        {
            _pageContainer = pageContainer;
            _messageHistoryModel = new Popup_MessageHistoryModel(_messageHistory);
            // Both sides start empty, each with a start panel for its own side.
            _panelLeft = new PanelStartModel(this, CommandSide.Left);
            _panelRight = new PanelStartModel(this, CommandSide.Right);

            // The map and navigate panels exist from the start, and the map panel is the current
            // one.
            _activityPanels.Add(new PanelActivityMapModel(this));
            _activityPanels.Add(new PanelActivityNavigateModel(this));
            // Setting PanelCurrent marks the map panel active and sends the activity-panel change
            // message.
            PanelCurrent = _activityPanels[0];
        }

        protected override void DisposeObject()
        {
            // The running task is cancelled and the activity panels disposed from a copy first;
            // ClearDocumentCompare runs before the side panels are disposed because it calls into
            // them and restores their views' row order.
            _taskRunning?.Cancel();
            foreach (var panel in _activityPanels.ToList())
                panel.Dispose();
            _activityPanels.Clear();

            ClearDocumentCompare();
            _panelLeft?.Dispose();
            _panelRight?.Dispose();
            _processor.Dispose();
            base.DisposeObject();
        }

        #region Page

        /// <summary>
        /// With two documents named a.csv and b.csv this reads a.csv - b.csv; PanelName falls back
        /// to a panel's Title, then to empty text.
        /// </summary>
        public string Title => $"{PanelName(_panelLeft)} - {PanelName(_panelRight)}";

        public string TitleExpanded => $"{PanelLongName(_panelLeft)} - {PanelLongName(_panelRight)}";

        public string Name => Title;

        public bool ShowClose => true;

        public bool ClosePending => _closePending;

        /// <summary>
        /// Null when the current side shows its start panel.
        /// </summary>
        public StorageState? StorageStatus => DocumentCurrent?.DataDocument?.StorageStatus;

        public void PageActivated()
        {
            _panelLeft?.PageActivated();
            _panelRight?.PageActivated();
            // The grid takes the activation after both panels have been told.
            SendPageMessage(new MsgActivateArea(ActivationArea.Grid));
        }

        public void UpdateTitle()
        {
            // Name mirrors Title, so all three notices go out together before the window title
            // updates.
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(TitleExpanded));
            RaisePropertyChanged(nameof(Name));
            _pageContainer?.UpdateApplicationTitle();
        }

        public void UpdateClosePending(bool pending)
        {
            // Notifies only on a real change.
            if (_closePending != pending)
            {
                _closePending = pending;
                RaisePropertyChanged(nameof(ClosePending));
            }
        }

        private static string PanelName(IDocumentPanel panel) => panel?.Name ?? panel?.Title ?? string.Empty;

        private static string PanelLongName(IDocumentPanel panel) => panel?.TitleExpanded ?? string.Empty;

        #endregion

        #region Parts

        public IPageContainer PageContainer => _pageContainer;

        public Background Processor => _processor;

        public IAnalysisManager AnalysisManager => _analysisManager;

        /// <summary>
        /// The panels shown on each side: a document, or the start panel of an empty side.
        /// </summary>
        public IDocumentPanel PanelLeft => _panelLeft;

        public IDocumentPanel PanelRight => _panelRight;

        public IDocumentPanelData DocumentLeft => _panelLeft as IDocumentPanelData;

        public IDocumentPanelData DocumentRight => _panelRight as IDocumentPanelData;

        /// <summary>
        /// Null when the current side has no document panel.
        /// </summary>
        public IDocumentPanelData DocumentCurrent => _documentSide == DocumentSide.Left ? DocumentLeft : DocumentRight;

        /// <summary>
        /// The side commands work on by default.
        /// </summary>
        public DocumentSide CurrentSide
        {
            get => _documentSide;
            set
            {
                // Only a real change notifies; listeners then hear of a document change, since
                // DocumentCurrent now points at the other side.
                if (SetAndNotify(ref _documentSide, value))
                {
                    RaisePropertyChanged(nameof(DocumentCurrent));
                    SendPageMessage(new MsgDocumentChange(ChangeType.Changed));
                    UpdateStatus();
                }
            }
        }

        /// <summary>
        /// A side showing its start panel has no document; it takes the current side's grid (none
        /// when it is the current side), so zoom and column sizing, which work on both sides, size
        /// the one document.
        /// </summary>
        public ActionContext ActionContext => new ActionContext(
            new DocumentContext(DocumentLeft?.DataDocument, DocumentLeft ?? DocumentCurrent),
            new DocumentContext(DocumentRight?.DataDocument, DocumentRight ?? DocumentCurrent),
            _compareDocument)
        {
            Orientation = _documentSide
        };

        public DocumentCompare CompareDocument => _compareDocument;

        public bool HaveCompareDocument => _compareDocument != null;

        public DifferenceSummary DiffSummary => _diffSummary;

        public ActivityPanelModelCollection ActivityPanels => _activityPanels;

        public IActivityPanel PanelCurrent
        {
            get => _panelCurrent;
            set
            {
                // The old panel is deactivated before the new one is activated; null leaves no
                // panel active.
                if (!ReferenceEquals(_panelCurrent, value))
                {
                    if (_panelCurrent != null)
                        _panelCurrent.IsActive = false;
                    _panelCurrent = value;
                    if (_panelCurrent != null)
                        _panelCurrent.IsActive = true;

                    RaisePropertyChanged(nameof(PanelCurrent));
                    // PanelCurrentNavigable depends on the current panel, so both notices go out.
                    RaisePropertyChanged(nameof(PanelCurrentNavigable));
                    SendPageMessage(new MsgActivityPanelChange(ChangeType.Changed));
                }
            }
        }

        public IActivityPanelNavigable PanelCurrentNavigable => _panelCurrent as IActivityPanelNavigable;

        public FontInfo GridMainFontInfo => _gridMainFontInfo;

        public FontInfo CellEditFontInfo => _cellEditFontInfo;

        /// <summary>
        /// For example, one file still loading makes _exchangeCount 1 and so refuses a comparison
        /// or an async command even with no task running.
        /// </summary>
        public bool IsProcessing => _exchangeCount > 0 || _taskRunning?.IsActive() == true;

        public IEnumerable<IDocumentPanelData> AllDocuments()
        {
            // Left before right, skipping a side that shows its start panel, so zero to two items.
            if (DocumentLeft != null)
                yield return DocumentLeft;
            if (DocumentRight != null)
                yield return DocumentRight;
        }

        public void UpdateStatus()
        {
            RaisePropertyChanged(nameof(IsProcessing));
            RaisePropertyChanged(nameof(StorageStatus));
            _pageContainer?.UpdateStatus();
        }

        /// <summary>
        /// Opens a file picked in the navigation panel on the current side.
        /// </summary>
        public void OnNavigation(string path)
        {
            // Whether the file opened is not passed back to the navigation panel.
            Document_Open(path);
        }

        public NameValueBagObject PanelExchange => _panelExchange;

        public bool ActivityPanelCollapsed
        {
            get => _activityPanelCollapsed;
            set => SetAndNotify(ref _activityPanelCollapsed, value);
        }

        public GridLength ActivityPanelHeight
        {
            get => _activityPanelHeight;
            set => SetAndNotify(ref _activityPanelHeight, value);
        }

        #endregion

        #region Document

        public void Document_New(DataDocument dataDocument)
        {
            // The side is picked by SideForNew, and the panel is placed before it receives the
            // document.
            var panel = CreateDocumentPanel(dataDocument);
            SetPanel(SideForNew(), panel);
            panel.Document_New(dataDocument);
        }

        public void Document_New(IAdapter adapter, int?[] columnMappings)
        {
            // Nothing happens while busy or when the chosen side holds changes; CanReplace then
            // explains.
            if (IsProcessing || !CanReplace(SideForNew()))
                return;

            var panel = CreateDocumentPanel(null);
            SetPanel(SideForNew(), panel);
            panel.Document_New(adapter, columnMappings);
        }

        /// <summary>
        /// Opens on the first empty side, or on the current side when both are in use.
        /// </summary>
        public bool Document_Open(string fileName)
        {
            // Picks the side as SideForNew does and maps it to a command side.
            return Document_Open(SideForNew() == DocumentSide.Left ? CommandSide.Left : CommandSide.Right, fileName);
        }

        public bool Document_Open(CommandSide commandSide, string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || IsProcessing)
                return false;

            // Selected means the current side; for example, Right with Left current opens on the
            // right and then makes Right current, so commands work on the new document.
            DocumentSide side = commandSide == CommandSide.Selected ? _documentSide
                : (commandSide == CommandSide.Left ? DocumentSide.Left : DocumentSide.Right);
            if (!CanReplace(side))
                return false;

            // The panel is placed before the file is opened in it.
            var panel = CreateDocumentPanel(null);
            SetPanel(side, panel);
            panel.Document_Open(fileName);
            CurrentSide = side;
            return true;
        }

        public void Document_Close(IDocumentPanelData documentPanel)
        {
            if (documentPanel == null)
                return;

            // A panel on neither side is ignored; the replaced panel is disposed by SetPanel.
            if (ReferenceEquals(documentPanel, _panelLeft))
                SetPanel(DocumentSide.Left, new PanelStartModel(this, CommandSide.Left));
            else if (ReferenceEquals(documentPanel, _panelRight))
                SetPanel(DocumentSide.Right, new PanelStartModel(this, CommandSide.Right));
        }

        public void Documents_Close()
        {
            // Copied first because each close swaps a panel that AllDocuments reads.
            foreach (var document in AllDocuments().ToList())
                Document_Close(document);
        }

        /// <summary>
        /// Saves every changed document; false when one could not start saving.
        /// </summary>
        public bool Documents_Save(bool closeOnComplete)
        {
            // The first save makes the page busy, so the page is asked once, before any starts.
            if (IsProcessing)
                return false;

            bool result = true;
            // &= still evaluates every save after a failure, so each changed document is tried;
            // the list is taken before any save starts.
            foreach (var document in AllDocuments().Where(document => document.Document_HasChanged()).ToList())
                result &= document.Document_Save(closeOnComplete);
            return result;
        }

        public bool Document_IsOpen(string fileName)
        {
            // Names compare without case, so A.csv matches a.csv.
            return AllDocuments().Any(document => string.Equals(document.FileName, fileName, StringComparison.OrdinalIgnoreCase));
        }

        public bool Documents_HaveChanged() => AllDocuments().Any(document => document.Document_HasChanged());

        public bool Documents_CanSave() => AllDocuments().Any(document => document.Document_CanSave());

        /// <summary>
        /// Marks the page busy while documents are read or written; calls pair with
        /// Document_ExchangeComplete.
        /// </summary>
        public void Document_ExchangeStart()
        {
            // Each start counts once, so overlapping reads and writes keep the page busy until the
            // last completes.
            _exchangeCount++;
            UpdateStatus();
        }

        public void Document_ExchangeComplete()
        {
            // Never drops below zero, so an extra complete leaves the count at zero.
            if (_exchangeCount > 0)
                _exchangeCount--;
            UpdateStatus();
        }

        private DocumentSide SideForNew()
        {
            // First empty side wins, left before right; with both sides full the current side is
            // used.
            if (DocumentLeft == null)
                return DocumentSide.Left;
            if (DocumentRight == null)
                return DocumentSide.Right;
            return _documentSide;
        }

        /// <summary>
        /// A side whose document has changed is not replaced; the page says why.
        /// </summary>
        private bool CanReplace(DocumentSide side)
        {
            var document = side == DocumentSide.Left ? DocumentLeft : DocumentRight;
            // An empty side or an unchanged document can be replaced.
            if (document?.Document_HasChanged() != true)
                return true;

            // A warning, so AddMessage also opens the message history.
            ShowNotification(GetType(), $"{document.Name} has changed: save or close it first.", MessageLevel.Warning);
            return false;
        }

        private PanelDocumentModel CreateDocumentPanel(DataDocument dataDocument)
        {
            var view = dataDocument?.MainView as DocumentViewMain;
            // A document whose main view is a DocumentViewMain gets a panel built by the mapper;
            // otherwise the panel starts empty and the caller then gives it a document.
            return view != null
                ? DocumentViewMapper.CreateEditorViewModel<DocumentViewMain, PanelDocumentModel>(this, view)
                : new PanelDocumentModel(this, null);
        }

        private void SetPanel(DocumentSide side, IDocumentPanel panel)
        {
            // The comparison refers to the views of the panel about to go, so it ends before the
            // swap; Changing is sent before and Changed after.
            ClearDocumentCompare();
            SendPageMessage(new MsgDocumentChange(ChangeType.Changing));

            IDocumentPanel old = side == DocumentSide.Left ? _panelLeft : _panelRight;
            if (side == DocumentSide.Left)
            {
                _panelLeft = panel;
                RaisePropertyChanged(nameof(PanelLeft));
                RaisePropertyChanged(nameof(DocumentLeft));
            }
            else
            {
                _panelRight = panel;
                RaisePropertyChanged(nameof(PanelRight));
                RaisePropertyChanged(nameof(DocumentRight));
            }
            // The old panel is disposed only once the field and its notices point at the new one.
            old?.Dispose();

            RaisePropertyChanged(nameof(DocumentCurrent));
            UpdateTitle();
            SendPageMessage(new MsgDocumentChange(ChangeType.Changed));
            UpdateStatus();
        }

        #endregion

        #region Activity Panel

        public void ShowActivityPanel(ActivityPanelType viewType)
        {
            if (!CanShowActivityPanel(viewType))
                return;

            // An open panel of the type is reused; otherwise the mapper makes one, and a type it
            // cannot make shows nothing.
            var panel = _activityPanels.FindPanel(viewType);
            if (panel == null)
            {
                panel = ActivityPanelMapper.CreatePanelViewModel(viewType, this);
                if (panel == null)
                    return;
                _activityPanels.Add(panel);
            }

            // A collapsed activity area is expanded so the panel shown is visible.
            ActivityPanelCollapsed = false;
            PanelCurrent = panel;
            SendPageMessage(new MsgActivateArea(ActivationArea.ActivityPanel));
        }

        public bool CanShowActivityPanel(ActivityPanelType viewType)
        {
            // None is never shown, and no panel opens while the page is busy.
            return viewType != ActivityPanelType.None && !IsProcessing;
        }

        public void CloseActivityPanel(ActivityPanelType viewType)
        {
            var panel = _activityPanels.FindPanel(viewType);
            // Only panels offering a close button are closed.
            if (panel == null || !panel.ShowClose)
                return;

            // Its state is saved, another panel becomes current if it was current (none when it
            // was the only one), and only then is it removed and disposed.
            panel.SaveState();
            if (ReferenceEquals(panel, _panelCurrent))
                PanelCurrent = _activityPanels.FirstOrDefault(other => !ReferenceEquals(other, panel));
            _activityPanels.Remove(panel);
            panel.Dispose();
        }

        public bool CanCloseActivityPanel(ActivityPanelType viewType)
        {
            return _activityPanels.FindPanel(viewType)?.ShowClose == true;
        }

        public void CloseActivityPanel()
        {
            if (_panelCurrent != null)
                CloseActivityPanel(_panelCurrent.PanelType);
        }

        public bool CanCloseActivityPanel()
        {
            return _panelCurrent?.ShowClose == true;
        }

        #endregion

        #region Operations

        /// <summary>
        /// The message history popup: load, save and compare failures and refusals.
        /// </summary>
        public Popup_MessageHistoryModel MessageHistoryModel => _messageHistoryModel;

        public void ShowMessageHistoryPopup(bool visible)
        {
            // Opens only when there is at least one message.
            _messageHistoryModel.IsOpen = visible && _messageHistory.Count > 0;
        }

        public void ShowNotification(Type typeSource, string message, MessageLevel messageLevel)
        {
            // Null or empty messages are dropped.
            if (string.IsNullOrEmpty(message))
                return;

            AddMessage(new NotificationMessage(typeSource, message, messageLevel));
        }

        public void ShowNotification(string uniqueTag, string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            AddMessage(new NotificationMessage(uniqueTag, message));
        }

        private void AddMessage(NotificationMessage message)
        {
            _messageHistory.AddMessage(message);
            // Warnings and errors open the history, so a failure or refusal is seen when it comes.
            if (message.MessageLevel >= MessageLevel.Warning)
                ShowMessageHistoryPopup(true);
        }

        #endregion

        #region Compare

        /// <summary>
        /// Compares the two documents on a worker; the rows over the licence limit are not
        /// compared.
        /// </summary>
        public void StartDocumentCompare(ColumnMap[] columnMap, CultureInfo region, bool matchCase, bool ignoreSymbols)
        {
            var left = DocumentLeft?.DocumentView;
            var right = DocumentRight?.DocumentView;
            // Both sides need a document, and nothing starts while busy.
            if (left == null || right == null || IsProcessing)
                return;

            var licenseService = ApplicationInstance.Current.Services.Locate<IDataCompareLicenseService>();
            // With no licence service located, no row limit is checked; when either side is over
            // it, the comparison does not start and a warning says why.
            if (licenseService != null && (licenseService.IsOverRowLimit(left) || licenseService.IsOverRowLimit(right)))
            {
                ShowNotification(GetType(), $"Comparing more than {licenseService.MaximumLitRows} rows needs a full licence.", MessageLevel.Warning);
                return;
            }

            // Any earlier comparison ends first, so each side's earlier row order is back before
            // the new comparison reads the views.
            ClearDocumentCompare();
            // A null column map becomes an empty one and a null region the current culture.
            var parameters = new CompareDocumentsParams
            {
                LeftView = left.DataView,
                RightView = right.DataView,
                ColumnMap = columnMap ?? new ColumnMap[0],
                Region = region ?? CultureInfo.CurrentCulture,
                MatchCase = matchCase,
                IgnoreSymbols = ignoreSymbols
            };

            SendPageMessage(new MsgActionExecution(null, ExecutionType.AsyncStart));
            // The worker's completion is posted to the UI dispatcher, because CompareComplete
            // touches panels and bound properties.
            _taskRunning = _processor.Start<CompareDocumentsAction, CompareDocumentsParams, CompareDocumentsResult>(parameters,
                tracker => Application.Current.Dispatcher.BeginInvoke(new Action(() => CompareComplete(tracker))));
            UpdateStatus();
        }

        private void CompareComplete(ITracker<CompareDocumentsResult> tracker)
        {
            // Cleared only if no newer task has taken its place.
            if (ReferenceEquals(_taskRunning, tracker))
                _taskRunning = null;

            SendPageMessage(new MsgActionExecution(null, ExecutionType.AsyncComplete));
            // A failed run or an empty result shows an error and leaves no comparison on the page.
            if (!tracker.IsSucessful() || tracker.Result?.Result == null)
            {
                ShowNotification(GetType(), "The documents could not be compared.", MessageLevel.Error);
                UpdateStatus();
                return;
            }

            // The result is kept for its sort indexes; both panels then show the comparison, the
            // left one syncs with the right, and the navigate panel opens.
            _compareResult = tracker.Result;
            _compareDocument = tracker.Result.Result;
            DocumentLeft?.ShowCompare(_compareDocument, true);
            DocumentRight?.ShowCompare(_compareDocument, false);
            DocumentLeft?.SyncCompare(DocumentRight);

            RaisePropertyChanged(nameof(CompareDocument));
            RaisePropertyChanged(nameof(HaveCompareDocument));
            StartDifferenceSummary();
            // When _taskRunning was cleared above, the busy check in ShowActivityPanel passes
            // unless a document exchange is under way.
            ShowActivityPanel(ActivityPanelType.Navigate);
            UpdateStatus();
        }

        private void StartDifferenceSummary()
        {
            if (_compareDocument == null)
                return;

            // Starting the summary abandons one still running, and only a result without error is
            // applied, on the UI thread.
            _analysisManager.StartAction(new DifferenceSummarizeAction(_compareDocument), tracker =>
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (tracker.Error == null && tracker.Result != null)
                    {
                        _diffSummary = tracker.Result;
                        RaisePropertyChanged(nameof(DiffSummary));
                    }
                })));
        }

        /// <summary>
        /// Ends the comparison and puts back the row order each side had before it.
        /// </summary>
        public void ClearDocumentCompare()
        {
            // Without a comparison there is nothing to undo.
            if (_compareDocument == null)
                return;

            // The summary still running is cancelled before the panels drop the comparison.
            _analysisManager.CancelAction(typeof(DifferenceSummarizeAction));
            DocumentLeft?.CloseCompare();
            DocumentRight?.CloseCompare();

            // Row order is restored only on a side where the comparison recorded a sort index.
            if (_compareResult?.SortIndexLeft != null)
                _compareDocument.ViewLeft.Rows.ApplyRowOrder(_compareResult.SortIndexLeft, _compareResult.RowSortLeft);
            if (_compareResult?.SortIndexRight != null)
                _compareDocument.ViewRight.Rows.ApplyRowOrder(_compareResult.SortIndexRight, _compareResult.RowSortRight);

            // Fields are cleared and announced before both grids lay out again without the
            // comparison.
            _compareDocument = null;
            _compareResult = null;
            _diffSummary = null;
            RaisePropertyChanged(nameof(CompareDocument));
            RaisePropertyChanged(nameof(HaveCompareDocument));
            RaisePropertyChanged(nameof(DiffSummary));
            DocumentLeft?.RefreshGridLayout();
            DocumentRight?.RefreshGridLayout();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs the worker part of the command, then records its result on this thread.
        /// </summary>
        public void StartCommandAction<TCommand>(TCommand commandAction, object objParams) where TCommand : ICommandActionAsync
        {
            // Ignored while busy; the context is taken once here, so the worker sees the panels as
            // they were at the start.
            if (commandAction == null || IsProcessing)
                return;

            var context = ActionContext;
            // Each document shows a snapshot while the worker runs and closes it on completion.
            foreach (var document in AllDocuments())
                document.ShowSnapShot();

            SendPageMessage(new MsgActionExecution(commandAction, ExecutionType.AsyncStart));
            // Completion is posted to the UI dispatcher, since it closes snapshots and may run the
            // command's Execute.
            _taskRunning = _processor.Start<object, object>(objParams,
                monitor => commandAction.ExecuteAsync(context, monitor.Parameter, monitor),
                tracker => Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ReferenceEquals(_taskRunning, tracker))
                        _taskRunning = null;

                    foreach (var document in AllDocuments())
                        document.CloseSnapShot();

                    SendPageMessage(new MsgActionExecution(commandAction, ExecutionType.AsyncComplete));
                    // An inline command records its result through ProcessCommandAction with the
                    // same parameters and a fresh context; other commands only update the status.
                    if (commandAction is ICommandActionAsyncInline)
                        ProcessCommandAction(commandAction, objParams);
                    else
                        UpdateStatus();
                })));
            UpdateStatus();
        }

        /// <summary>
        /// Runs the command on the current context, keeps its undo record and refreshes what the
        /// command says changed.
        /// </summary>
        public void ProcessCommandAction(ICommandAction commandAction, object objParams)
        {
            if (commandAction == null)
                return;

            SendPageMessage(new MsgActionExecution(commandAction, ExecutionType.Start));
            // Runs on the calling thread, against a context built now.
            ActionCapture capture = commandAction.Execute(ActionContext, objParams);

            // The capture goes onto the undo stack of the document it names, only when it changed
            // something.
            if (capture != null && capture.HasChanges())
                capture.Document?.UndoBroker.UndoStack.Push(capture);

            // Refresh follows the undo push and comes before the result message.
            ApplyRefresh(commandAction);

            if (!string.IsNullOrEmpty(commandAction.ResultMessage))
                ShowNotification(commandAction.GetType(), commandAction.ResultMessage, commandAction.ResultLevel);

            SendPageMessage(new MsgActionExecution(commandAction, ExecutionType.Complete));
            UpdateStatus();
        }

        private void ApplyRefresh(ICommandAction commandAction)
        {
            // A change of structure or of the comparison needs a new grid layout on every
            // document; any other change needs only a redraw.
            if (commandAction.StructureChange || commandAction.CompareChange)
            {
                foreach (var document in AllDocuments())
                    document.RefreshGridLayout();
            }
            else
            {
                foreach (var document in AllDocuments())
                    document.RedrawAll();
            }

            if (commandAction.CompareChange)
            {
                // The columns the comparison pairs may have moved, so the width sync takes its map again.
                DocumentLeft?.SyncCompare(DocumentRight);
                // The difference counts are summarised again for the changed comparison.
                StartDifferenceSummary();
            }

            // A configuration change message goes out when the command says settings changed.
            if (commandAction.RefreshConfiguration)
                SendPageMessage(new MsgConfigurationChange(ChangeType.Changed));

            // The command may name an area, such as the grid, to take activation afterwards.
            if (commandAction.ActivateArea != ActivationArea.None)
                SendPageMessage(new MsgActivateArea(commandAction.ActivateArea));

            // Forces a full garbage collection when the command asks for it.
            if (commandAction.MemoryClean)
                GC.Collect();
        }

        /// <summary>
        /// The activity panels read their saved settings again.
        /// </summary>
        public void RefreshSettings()
        {
            // Each activity panel reloads its state before the configuration change message goes
            // out.
            foreach (var panel in _activityPanels)
                panel.LoadState();
            SendPageMessage(new MsgConfigurationChange(ChangeType.Changed));
        }

        private void SendPageMessage<TMessage>(TMessage message)
        {
            // Dropped when no scoped mediator is set.
            ScopedMediator?.SendAll(this, message);
        }

        #endregion
    }
}
