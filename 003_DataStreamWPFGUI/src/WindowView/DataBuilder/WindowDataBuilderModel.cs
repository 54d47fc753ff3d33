/*
 * Drives a data-builder window that loads a sample of the chosen source and shows it next to a
 * preview of that sample after the job's cleaners have run. A 50 ms dispatcher timer does all of
 * the coordination. On each tick it detects a new descriptor in the document's side panel and
 * rebuilds the cleaner list when pages or job references change. It then picks the target cleaner
 * and starts the background loads or the debounced reprocess. Background results come back through
 * the dispatcher to the UI thread. Commands add selector and operation rules to the target cleaner
 * inside undo batches, and cell selections stay linked between the source grid, the preview grid
 * and the cell-change side panel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.Core.MVVM;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Architecture.ZoneManager;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source;
using WelmeLio.Core.WPFGUI.FontManagment.Model;
using WelmeLio.Core.WPFGUI.SettingsSpecialised;

using DataApp.Shared.Engine.Actions.Preview;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Rules;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Rules;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Rules;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules;
using DataApp.Shared.Engine.DataCleanContext;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Common;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Source.Instance.Container;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using DataApp.Shared.WPFGUI.Shared;

using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Events;
using DataStream.WPFGUI.WindowView.DataBuilder.Constants;
using DataStream.WPFGUI.WindowView.DataBuilder.Helper;
using DataStream.WPFGUI.WindowView.DataBuilder.Interface;
using DataStream.WPFGUI.WindowView.DataBuilder.Model;
using DataStream.WPFGUI.WindowView.DataBuilder.Parameters;
using DataStream.WPFGUI.WindowView.DataBuilder.PanelsSide;
using DataStream.WPFGUI.WindowView.Main.Helper;
using DataStream.WPFGUI.WindowView.Main.Interface;
using DataStream.WPFGUI.WindowView.Main.Page.EditJob;
using DataStream.WPFGUI.WindowView.Main.Page.EditCleaner;
using DataStream.WPFGUI.Actions;
using DataStream.WPFGUI.Model;
using DataStream.WPFGUI.Contract;

using ICSharpCode.AvalonEdit.Document;
using ISidePanel = DataStream.WPFGUI.WindowView.DataBuilder.Interface.ISidePanel;

namespace DataStream.WPFGUI.WindowView.DataBuilder {
    /// <summary>
    /// Passes itself to its CleanerItemCollection and, as the container, to the cell-change side
    /// panel, so both can call back into this model.
    /// </summary>
    public class WindowDataBuilderModel : BaseWindowViewModel, IBuilderContainer {

        // ─── Commands ────────────────────────────────────────────────────────────

        #region Commands

        private RelayCommand _cmdAddSelectorColumn;
        private RelayCommand _cmdAddProcessorColumn;
        private RelayCommand _cmdAddSelectorRow;
        private RelayCommand _cmdAddProcessorRow;
        private RelayCommand _cmdAddProcessorCell;
        private RelayCommand _cmdShowSidePanel;
        private RelayCommand _cmdCleanerOpen;
        private RelayCommand _cmdCleanerNavigate;

        // ─── Auto-refresh, show rule markers and show deleted toggles ───────────
        private bool _autoRefresh = true;
        /// <summary>
        /// Only the manual Refresh command reads this flag: while it is true, CanRefresh returns
        /// false.
        /// </summary>
        public bool AutoRefresh {
            get { return _autoRefresh; }
            set {
                SetAndNotify(ref _autoRefresh, value);
            }
        }
        public bool CanAutoRefresh => true;

        private bool _showRuleMarkers = true;
        public bool ShowRuleMarkers {
            get { return _showRuleMarkers; }
            set {
                SetAndNotify(ref _showRuleMarkers, value);
            }
        }
        public bool CanShowRuleMarkers => true;

        private bool _showDeleted = true;
        public bool ShowDeleted {
            get { return _showDeleted; }
            set {
                SetAndNotify(ref _showDeleted, value);
            }
        }
        public bool CanShowDeleted => true;

        /// <summary>
        /// Each command is built on first read and cached, so later reads return the same
        /// RelayCommand with its CanExecute predicate attached.
        /// </summary>
        public ICommand CommandAddSelectorColumn {
            get {
                if (_cmdAddSelectorColumn == null)
                    _cmdAddSelectorColumn = new RelayCommand(ActionAddSelectorColumn, CanAddSelectorColumn);
                return _cmdAddSelectorColumn;
            }
        }
        public ICommand CommandAddProcessorColumn {
            get {
                if (_cmdAddProcessorColumn == null)
                    _cmdAddProcessorColumn = new RelayCommand(ActionAddProcessorColumn, CanAddProcessorColumn);
                return _cmdAddProcessorColumn;
            }
        }
        public ICommand CommandAddSelectorRow {
            get {
                if (_cmdAddSelectorRow == null)
                    _cmdAddSelectorRow = new RelayCommand(ActionAddSelectorRow, CanAddSelectorRow);
                return _cmdAddSelectorRow;
            }
        }
        public ICommand CommandAddProcessorRow {
            get {
                if (_cmdAddProcessorRow == null)
                    _cmdAddProcessorRow = new RelayCommand(ActionAddProcessorRow, CanAddProcessorRow);
                return _cmdAddProcessorRow;
            }
        }
        public ICommand CommandAddProcessorCell {
            get {
                if (_cmdAddProcessorCell == null)
                    _cmdAddProcessorCell = new RelayCommand(ActionAddProcessorCell, CanAddProcessorCell);
                return _cmdAddProcessorCell;
            }
        }
        public ICommand CommandShowSidePanel {
            get {
                if (_cmdShowSidePanel == null)
                    _cmdShowSidePanel = new RelayCommand(ActionShowSidePanel, CanShowSidePanel);
                return _cmdShowSidePanel;
            }
        }
        /// <summary>
        /// Takes a CleanerReference as its parameter and opens that cleaner through the document.
        /// </summary>
        public ICommand CommandCleanerOpen {
            get {
                if (_cmdCleanerOpen == null) {
                    _cmdCleanerOpen = new RelayCommand(
                        ActionCleanerOpen, CanCleanerOpen);
                }
                return _cmdCleanerOpen;
            }
        }
        /// <summary>
        /// Takes a CellChange as its parameter, opens its cleaner and selects the rule that
        /// produced the change.
        /// </summary>
        public ICommand CommandCleanerNavigate {
            get {
                if (_cmdCleanerNavigate == null) {
                    _cmdCleanerNavigate = new RelayCommand(
                        ActionCleanerNavigate, CanCleanerNavigate);
                }
                return _cmdCleanerNavigate;
            }
        }

        /// <summary>
        /// Exposed as RelayCommand rather than ICommand, unlike the rule commands above.
        /// </summary>
        private RelayCommand _relayCmdLoadData = null;
        public RelayCommand CommandLoadData {
            get {
                if (_relayCmdLoadData == null)
                    _relayCmdLoadData = new RelayCommand(ActionLoadData, CanLoadData);
                return _relayCmdLoadData;
            }
        }
        private RelayCommand _relayCmdRefresh = null;
        public RelayCommand CommandRefresh {
            get {
                if (_relayCmdRefresh == null)
                    _relayCmdRefresh = new RelayCommand(ActionRefresh, CanRefresh);
                return _relayCmdRefresh;
            }
        }
        #endregion

        // ─── Command Callbacks ──────────────────────────────────────────────────────────

        #region Command Callbacks
        private void ActionAddSelectorColumn(object objParam) {
            // A parameter that is not a string, or an unknown mode, leaves rule null, so nothing
            // is shown; the undo batch is still entered and exited.
            string strMode = objParam as string;
            RuleSelectionColumn_Base rule = null;

            try {
                // Everything the helper creates for this command joins one undo batch, and the
                // finally block closes the batch even if creation throws. DataCleanerTarget must
                // be non-null here, which CanAddSelectorColumn ensures.
                DataCleanerTarget.EnterUndoBatch( );

                switch (strMode) {
                    case "all":
                    // Every mode passes the helper the source grid's table and the current
                    // source-grid selection; only the ColumnSelectorMode differs between cases.
                    rule = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, ColumnSelectorMode.AllColumns);
                    break;
                    case "range_name":
                    rule = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, ColumnSelectorMode.RangeName);
                    break;
                    case "range_index":
                    rule = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, ColumnSelectorMode.RangeIndex);
                    break;
                    case "list_name":
                    rule = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, ColumnSelectorMode.ListName);
                    break;
                    case "list_index":
                    rule = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, ColumnSelectorMode.ListIndex);
                    break;
                }
                if (rule != null) {
                    // CleanerContainer is null when the current page is not a cleaner editor; the
                    // rule is then not shown in any editor.
                    CleanerContainer?.Editor.ShowRule(rule);
                }
            } finally {
                DataCleanerTarget.ExitUndoBatch();
            }
        }
        private bool CanAddSelectorColumn(object objParam) {
            return HaveDataCleanerTarget;
        }

        private void ActionAddProcessorColumn(object objParam) {
            string strMode = objParam as string;
            RuleOperationColumn_Base rule = null;

            try {
                DataCleanerTarget.EnterUndoBatch();

                switch (strMode) {
                    // A new add rule starts with one empty AddColumn entry.
                    case "add": {
                    RuleOperationColumn_Add ruleAdd = new RuleOperationColumn_Add();

                    ruleAdd.AddColumns.Add(new AddColumn());
                    rule = ruleAdd;
                    }
                    break;
                    case "update":
                    rule = new RuleOperationColumn_Update();
                    break;
                    case "copy":
                    rule = new RuleOperationColumn_Copy();
                    break;
                    case "delete":
                    rule = new RuleOperationColumn_Delete();
                    break;
                    case "move":
                    rule = new RuleOperationColumn_Move();
                    break;
                    case "merge":
                    rule = new RuleOperationColumn_Merge();
                    break;
                    // A new split rule starts with two SplitColumn entries.
                    case "split": {
                    RuleOperationColumn_Split ruleSplit = new RuleOperationColumn_Split();

                    ruleSplit.SplitColumns.Add(new SplitColumn());
                    ruleSplit.SplitColumns.Add(new SplitColumn());
                    rule = ruleSplit;
                    }
                    break;
                }

                if (rule != null) {
                    // Every column operation gets a newly created column selector, built in the
                    // current ColumnSelectorTarget mode, and is linked to it by ID.
                    RuleSelectionColumn_Base ruleSelector = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, _columnSelectorTarget);

                    rule.SelectorID = ruleSelector.ID;
                    // Operations are added to ColumnOperators here. Only the operation is added in
                    // this method; the selector comes from the helper.
                    DataCleanerTarget.ColumnOperators.Add(rule);
                    CleanerContainer?.Editor.ShowRule(rule);
                }
            } finally {
                DataCleanerTarget.ExitUndoBatch();
            }
        }
        private bool CanAddProcessorColumn(object objParam) {
            return HaveDataCleanerTarget;
        }

        private void ActionAddSelectorRow(object objParam) {
            string strMode = objParam as string;
            RuleSelectionRow_Base rule = null;

            try {
                DataCleanerTarget.EnterUndoBatch();

                switch (strMode) {
                    // Header and all-row selectors need no column selector. Empty and filled both
                    // use CreateRowSelector_Empty and differ only in the last flag: false for
                    // "empty", true for "filled".
                    case "header":
                    rule = DataCleanerHelper.CreateRowSelector_Header(DataCleanerTarget);
                    break;
                    case "all":
                    rule = DataCleanerHelper.CreateRowSelector_All(DataCleanerTarget);
                    break;
                    case "empty": {
                    // The braces give each case its own ruleSelectorCol, so both the empty and
                    // filled branches can use the same name.
                    RuleSelectionColumn_Base ruleSelectorCol = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, _columnSelectorTarget);

                    rule = DataCleanerHelper.CreateRowSelector_Empty(DataCleanerTarget, ruleSelectorCol, false);
                    }
                    break;
                    case "filled": {
                    RuleSelectionColumn_Base ruleSelectorCol = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, _columnSelectorTarget);

                    rule = DataCleanerHelper.CreateRowSelector_Empty(DataCleanerTarget, ruleSelectorCol, true);
                    }
                    break;
                    case "filter":
                    // A filter selector is built from the source table, the current source-grid
                    // selection and the column selector mode.
                    rule = DataCleanerHelper.CreateRowSelector_Filter(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, _columnSelectorTarget);
                    break;
                }

                if (rule != null) {
                    CleanerContainer?.Editor.ShowRule( rule );
                }
            } finally {
                DataCleanerTarget.ExitUndoBatch();
            }
        }
        private bool CanAddSelectorRow(object objParam) {
            return HaveDataCleanerTarget;
        }

        private void ActionAddProcessorRow(object objParam) {
            string strMode = objParam as string;
            RuleOperationRow_Base rule = null;

            try {
                DataCleanerTarget.EnterUndoBatch();

                switch (strMode) {
                    case "add":
                    rule = new RuleOperationRow_Add();
                    break;
                    case "delete":
                    rule = new RuleOperationRow_Delete();
                    break;
                    // A row split also needs a column selector, so it carries a ColumnSelectorID
                    // here as well as the SelectorID assigned below.
                    case "split": 
                    RuleOperationRow_Split ruleSplit = new RuleOperationRow_Split();
                    RuleSelectionColumn_Base ruleSelectorCol = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, _columnSelectorTarget);
                    
                    ruleSplit.ColumnSelectorID = ruleSelectorCol.ID;
                    rule = ruleSplit;
                    break;
                }

                if (rule != null) {
                    // CheckRowSelector_Body is given the current RowSelectorTarget, and the
                    // selector it returns supplies the SelectorID. CanAddProcessorRow keeps this
                    // command disabled until a row selector target exists.
                    RuleSelectionRow_Base ruleSelectorRow = DataCleanerHelper.CheckRowSelector_Body(DataCleanerTarget, RowSelectorTarget);

                    rule.SelectorID = ruleSelectorRow.ID;

                    DataCleanerTarget.RowOperators.Add(rule);
                    CleanerContainer?.Editor.ShowRule( rule );
                }
            } finally {
                DataCleanerTarget.ExitUndoBatch();
            }
        }
        /// <summary>
        /// Row operations need a row selector target. Cell operations also pass RowSelectorTarget
        /// to a helper, but their command is enabled without one.
        /// </summary>
        private bool CanAddProcessorRow(object objParam) {
            return HaveDataCleanerTarget && HaveRowSelectorTarget;
        }

        private void ActionAddProcessorCell(object objParam) {
            string strMode = objParam as string;
            RuleOperationCell_Base rule = null;

            try {
                DataCleanerTarget.EnterUndoBatch();

                // Each recognised mode creates a fresh cell rule. Any other string leaves rule
                // null, and nothing is added.
                switch (strMode) {
                    case "text_add":
                    rule = new RuleOperationCell_TextAdd();
                    break;
                    case "text_expression":
                    rule = new RuleOperationCell_TextAddExpression();
                    break;
                    case "text_random":
                    rule = new RuleOperationCell_TextAddRandom();
                    break;
                    case "text_pad":
                    rule = new RuleOperationCell_TextPad();
                    break;
                    case "text_remove":
                    rule = new RuleOperationCell_TextRemove();
                    break;
                    case "text_replace":
                    rule = new RuleOperationCell_TextReplace();
                    break;
                    case "text_reverse":
                    rule = new RuleOperationCell_TextReverse();
                    break;
                    case "text_format":
                    rule = new RuleOperationCell_TextFormat();
                    break;
                    case "space_add":
                    rule = new RuleOperationCell_SpaceAdd();
                    break;
                    case "space_remove":
                    rule = new RuleOperationCell_SpaceRemove();
                    break;
                    case "number_add":
                    rule = new RuleOperationCell_NumbersAdd();
                    break;
                    case "number_remove":
                    rule = new RuleOperationCell_NumbersRemove();
                    break;
                    case "number_replace":
                    rule = new RuleOperationCell_NumbersReplace();
                    break;
                    case "datetime_add":
                    rule = new RuleOperationCell_DateTimeAdd();
                    break;
                    case "datetime_replace":
                    rule = new RuleOperationCell_DateTimeReplace();
                    break;
                    case "change_case":
                    rule = new RuleOperationCell_ChangeCase();
                    break;
                    case "name_split":
                    rule = new RuleOperationCell_SplitName();
                    break;
                    case "url_split":
                    rule = new RuleOperationCell_SplitURL();
                    break;
                    case "html_encode":
                    rule = new RuleOperationCell_HTMLEncode();
                    break;
                    case "html_extract":
                    rule = new RuleOperationCell_HTMLExtract();
                    break;
                    // Both lookup rules start with one empty LookupItem.
                    case "lookup_fill": {
                    RuleOperationCell_LookupFill ruleLookup = new RuleOperationCell_LookupFill();

                    ruleLookup.LookupItems.Add(new LookupItem());
                    rule = ruleLookup;}
                    break;
                    case "lookup_replace": {
                    RuleOperationCell_LookupReplace ruleLookup = new RuleOperationCell_LookupReplace();

                    ruleLookup.LookupItems.Add(new LookupItem());
                    rule = ruleLookup; }
                    break;
                }

                if (rule != null) {
                    // A cell operation is tied to a row selector returned by CheckRowSelector and
                    // to a new column selector in the current mode, and both IDs are stored on the
                    // rule.
                    RuleSelectionRow_Base ruleSelectorRow = DataCleanerHelper.CheckRowSelector(DataCleanerTarget, RowSelectorTarget);
                    RuleSelectionColumn_Base ruleSelectorCol = DataCleanerHelper.CreateColumnSelector(DataCleanerTarget, _sourceGridModel.DataSource, _stageCellLocation, _columnSelectorTarget);

                    rule.RowSelectorID = ruleSelectorRow.ID;
                    rule.ColumnSelectorID = ruleSelectorCol.ID;
                    DataCleanerTarget.CellOperators.Add( rule );
                    CleanerContainer?.Editor.ShowRule( rule );
                }
            } finally {
                DataCleanerTarget.ExitUndoBatch();
            }
        }
        private bool CanAddProcessorCell(object objParam) {
            return HaveDataCleanerTarget;
        }

        private void ActionShowSidePanel(object objParam) {
            SidePanelType enumPanelType;

            // Choosing the panel that is already open toggles it shut. For example, sending
            // CellChange while CellChange is showing sets PanelType to None, and SidePanelCurrent
            // becomes null.
            enumPanelType = objParam.GetParameter(SidePanelType.None);
            if (enumPanelType == this.PanelType)
                enumPanelType = SidePanelType.None;
            PanelType = enumPanelType;
        }
        /// <summary>
        /// Every parameter, including a missing one, leaves the command enabled.
        /// </summary>
        private bool CanShowSidePanel(object objParam) {
            SidePanelType enumPanelType;

            enumPanelType = objParam.GetParameter(SidePanelType.None);
            return true;
        }

        private void ActionCleanerOpen(object objParams) {
            CleanerReference cleanerRef =
                objParams.GetParameter<CleanerReference>(null);

            // CanCleanerOpen has already checked that a document exists, and a null reference is
            // skipped here as well.
            if (cleanerRef != null) {
                _builderParameters.Document.CleanerOpen(cleanerRef);
            }
        }
        private bool CanCleanerOpen(object objParams) {
            if (_builderParameters?.Document == null)
                return false;
            return objParams.GetParameter<CleanerReference>(null) != null;
        }

        /// <summary>
        /// After opening the referenced cleaner, it searches the document pages for the cleaner
        /// editor whose DataCleaner ID matches the reference. It then selects the rule that made
        /// the change. When no page matches, page is null and no rule is selected.
        /// </summary>
        private void ActionCleanerNavigate(object objParams) {
            CellChange change =
                objParams.GetParameter<CellChange>(null);

            if (change != null) {
                _builderParameters.Document.CleanerOpen(change.Reference);

                PageEditorCleanerModel page =
                    _builderParameters.Document.Pages
                        .Find<PageEditorCleanerModel>(pageItem =>
                            pageItem.Editor.DataCleaner.ID
                                == change.Reference.CleanerID);

                page?.Editor.ShowRule(change.Rule);
            }
        }
        private bool CanCleanerNavigate(object objParams) {
            if (_builderParameters?.Document == null)
                return false;
            return objParams.GetParameter<CellChange>(null) != null;
        }

        /// <summary>
        /// Nothing loads here. The pending flag and the debounce mark are picked up by the timer
        /// tick, which starts the load only once neither a table load nor a processing task is
        /// running.
        /// </summary>
        private void ActionLoadData(object obj) {
            _loadDataPending = true;
            _flagDataProcess.MarkChange();
        }
        /// <summary>
        /// Disabled while there is no source descriptor or while the source table is still loading.
        /// </summary>
        private bool CanLoadData(object obj) {
            if (_fileCleanBuilder?.Source == null)
                return false;
            return !IsLoadingData;
        }

        /// <summary>
        /// Marks the debounce flag; StartProcessData then runs from a later tick once the flag
        /// reports the change.
        /// </summary>
        private void ActionRefresh(object objParam) {
            _flagDataProcess.MarkChange();
        }
        /// <summary>
        /// Enabled only while auto-refresh is off and no processing task is running.
        /// </summary>
        private bool CanRefresh(object obj) {
            if (CleanerItems == null)
                return false;
            return !_autoRefresh && !IsProcessingData;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Used as the single cleaner handed to processing when no cleaner item list exists.
        /// </summary>
        private readonly DataCleanRules _dataCleanerEmpty = DataCleanRules.CreateNew(false);
        private IDataStreamResourceService _sharedResource;
        private DataBuilderParameters _builderParameters = null;
        private FileCleanHandle _fileCleanBuilder = null;
        private PageEditorJobModel _jobContainer = null;
        private JobRules _jobRules = null;
        /// <summary>
        /// Created in the constructor with this model as its owner, and never replaced.
        /// </summary>
        private readonly CleanerItemCollection _cleanerItems;
        /// <summary>
        /// Starts at -1 so that the first tick sees a difference unless ChangeCount is itself -1.
        /// CleanerItems_Refresh resets it to -1, which forces the tick to choose DataCleanerTarget
        /// again.
        /// </summary>
        private int _cleanerItemChangeCount = -1;
        /// <summary>
        /// Stays null, and equal, while there is no document. Once a document exists, the first
        /// tick sees a difference and schedules a cleaner rebuild.
        /// </summary>
        private int? _documentPageChangeCount = null;

        // Edit Editor
        private PageEditorCleanerModel _cleanerContainer = null;
        private CleanRule_Base _cleanerRuleCurrent = null;

        // Proceessing
        private DataCleanRules _dataCleanerTarget = null;
        private RuleSelectionRow_Base _rowSelectorTarget = null;
        /// <summary>
        /// This mode is used for the column selectors created along with operations and with empty,
        /// filled and filter row selectors.
        /// </summary>
        private ColumnSelectorMode _columnSelectorTarget = ColumnSelectorMode.ListName;

        // Source and Target Display
        private string _strInstanceTitle = "Garridor Data Stream - Data Builder";
        private string _strTableSourceTitle = "No Source";
        private string _strTableProcessedTitle = "No Source";
        private SidePanelType _sidePanelType = SidePanelType.None;
        /// <summary>
        /// Selected page of the buffer view, exposed as an int through PageIndexBuffer.
        /// </summary>
        private PageIDBuffer _pageIndexBuffer = PageIDBuffer.Table;
        private ISidePanel _currentSidePanel = null;
        /// <summary>
        /// Starting width of the side panel; the SidePanelWidth setter never lets it go below 150.
        /// </summary>
        private GridLength _intSidePanelWidth = new GridLength(200);

        // Source Display
        private readonly GridModelSource _sourceGridModel = new GridModelSource();
        private readonly TextDocument _sourceDocument = new TextDocument();
        /// <summary>
        /// The source-grid selection; new column and filter selectors are built from it.
        /// </summary>
        private CellSelection _stageCellLocation = new CellSelection();

        // Target Display
        private readonly GridModelTarget _targetGridModel = new GridModelTarget();
        private readonly TextDocument _builderDocument = new TextDocument();
        private CellSelection _previewCellLocation = new CellSelection();
        private FontInfo _gridMainFontInfo = new FontInfo();

        /// <summary>
        /// Limits both background loads: the source table loads this many rows and the source text
        /// this many lines.
        /// </summary>
        private int _builderRowCount = 1000;

        // Document Refresh
        private bool _loadDataPending = false;
        /// <summary>
        /// Set by job reference changes and by page-count changes; only the timer tick reads it,
        /// clears it and rebuilds the cleaner items.
        /// </summary>
        private bool _refreshCleaners = false;
        /// <summary>
        /// Runs on the dispatcher, so ticks, and the property changes they raise, happen on the UI
        /// thread.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
        /// <summary>
        /// MarkChange queues a reprocess that the tick takes through PerformChange after this
        /// delay. MarkChangeImmediate is used when a new descriptor arrives.
        /// </summary>
        private readonly DebounceFlag _flagDataProcess = new DebounceFlag(100); // Refresh delay

        // Track trackerBackgroundLoad Source Data
        private ITracker _trackerLoadSourceDocument = null;
        private ITracker _trackerLoadSourceTable = null;
        private int? _intLoadDataTime = null;

        // Track trackerBackgroundProcess Source Data
        private ITracker _trackerDataProcess = null;
        /// <summary>
        /// Processing duration taken from the tracker; ProcessingTime and RowsPerSecond divide it
        /// by 1000.
        /// </summary>
        private int? _intProcessDataTime = null;

        /// <summary>
        /// Never null, because the setter replaces null with an empty string; the setter relies on
        /// this when it reads Length.
        /// </summary>
        private string _statusMessageSource = string.Empty;
        #endregion
        /// <summary>
        /// The cleaner collection must exist before anything else touches it. The timer is hooked
        /// only outside design mode, so a designer instance never polls.
        /// </summary>
        public WindowDataBuilderModel() {
            _cleanerItems = new CleanerItemCollection(this);
            RefreshSettings();

            // Refresh Timers
            if (!InDesignMode()) {
                _timerUpdate.Tick += _timerUpdate_Tick;
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(50);
                _timerUpdate.IsEnabled = true;
            }
            Window_UpdateTitle();
        }
        /// <summary>
        /// Stops the timer before releasing state. Setting JobContainer to null cascades to
        /// JobRules, which unhooks JobChanged and clears the cleaner items.
        /// </summary>
        protected override void DisposeObject() {

            if (!InDesignMode()) {
                _timerUpdate.Tick -= _timerUpdate_Tick;
                _timerUpdate.IsEnabled = false;
            }
            BuilderDescriptor = null;
            JobContainer = null;

            base.DisposeObject();
        }

        /// <summary>
        /// Releases the descriptor and the job before leaving the current zone, so no JobChanged
        /// handler stays attached across zones.
        /// </summary>
        protected override void OnZoneChanging() {
            if (Zone != null) {
                BuilderDescriptor = null;
                JobContainer = null;
            }
            base.OnZoneChanging();
        }
        /// <summary>
        /// Registers this instance by its type in the new zone, so other components in that zone
        /// can find it.
        /// </summary>
        protected override void OnZoneChanged() {
            if (Zone != null) {
                Zone.Registery.Set<WindowDataBuilderModel>(this);
            }
            base.OnZoneChanged();
        }
        /// <summary>
        /// Located from the application services on first use and cached afterwards.
        /// </summary>
        private IDataStreamResourceService SharedResources {
            get {
                if (_sharedResource == null)
                    _sharedResource = ZoneApplication.Current.Services.Locate<IDataStreamResourceService>( );

                return _sharedResource;
            }
        }

        // Window Properties
        public string InstanceTitle {
            get { return _strInstanceTitle; }
            set {
                SetAndNotify<string>(ref _strInstanceTitle, value);
            }
        }
        public string TableSourceTitle {
            get { return _strTableSourceTitle; }
            set {
                SetAndNotify<string>(ref _strTableSourceTitle, value);
            }
        }
        public string TableProcessedTitle {
            get { return _strTableProcessedTitle; }
            set {
                SetAndNotify<string>(ref _strTableProcessedTitle, value);
            }
        }
        /// <summary>
        /// Exposes the enum as an int for bindings: 0 is Table and 1 is Source, following the enum
        /// order. The setter casts without a range check.
        /// </summary>
        public int PageIndexBuffer {
            get { return (int)_pageIndexBuffer; }
            set {
                PageNameBuffer = (PageIDBuffer)value;
            }
        }
        private PageIDBuffer PageNameBuffer {
            get { return _pageIndexBuffer; }
            set {
                SetAndNotify<PageIDBuffer>(ref _pageIndexBuffer, value);
            }
        }

        // Side Panel Properties
        public SidePanelType PanelType {
            get { return _sidePanelType; }
            private set {
                // SidePanelCurrent must be assigned before the CellChange_* calls, because each of
                // them works on SidePanelCurrent. Every value other than CellChange closes the
                // panel.
                if (!Equals(_sidePanelType, value)) {
                    _sidePanelType = value;

                    switch (_sidePanelType) {
                        case SidePanelType.CellChange:
                        SidePanelCurrent = new PanelJobContextModel(Zone);
                        CellChange_UpdateLinks( );
                        CellChange_UpdateMessage( );
                        CellChange_Update(_previewCellLocation);
                        break;
                        default:
                        SidePanelCurrent = null;
                        break;
                    }
                }
            }
        }
        public ISidePanel SidePanelCurrent {
            get { return _currentSidePanel; }
            private set {
                if (!Equals(_currentSidePanel, value)) {
                    // Registery.Set also publishes the panel in the zone, and its return value is
                    // stored. SidePanelVisible and SidePanelWidth both derive from this property,
                    // so their notifications are raised too.
                    _currentSidePanel = this.Zone.Registery.Set<ISidePanel>(value);
                    RaisePropertyChanged("SidePanelCurrent");
                    RaisePropertyChanged("SidePanelVisible");
                    RaisePropertyChanged("SidePanelWidth");
                }
            }
        }
        public bool SidePanelVisible => SidePanelCurrent != null;
        /// <summary>
        /// Reports Auto while no panel is open and ignores writes then. Widths below 150 are raised
        /// to 150; for example, a drag to 120 stores 150.
        /// </summary>
        public GridLength SidePanelWidth {
            get {
                if (SidePanelCurrent == null)
                    return GridLength.Auto;
                return _intSidePanelWidth;
            }
            set {
                if (SidePanelCurrent == null)
                    return;

                if (value.Value < 150)
                    value = new GridLength(150);
                SetAndNotify<GridLength>(ref _intSidePanelWidth, value);
            }
        }

        // File Builder Properties
        public FileCleanHandle BuilderDescriptor {
            get { return _fileCleanBuilder; }
            set {
                // Setting this does not start a load; the timer tick sets the pending-load flag
                // when it assigns a new descriptor.
                if (!Equals(_fileCleanBuilder, value)) {
                    _fileCleanBuilder = value;

                    RaisePropertyChanged("BuilderDescriptor");
                }
            }
        }
        public bool FilesJobEnabled {
            get {
                if (Document == null)
                    return false;

                // True when any document page is a job editor.
                return Document.Pages.Iterate<PageEditorJobModel>( ).Any( );
            }
        }
        public PageEditorJobModel JobContainer {
            get { return _jobContainer; }
            set {
                // JobRules follows JobContainer only when SetAndNotify reports a real change.
                if (SetAndNotify<PageEditorJobModel>(ref _jobContainer, value))
                    JobRules = _jobContainer?.JobRules;
            }
        }
        public JobRules JobRules {
            get { return _jobRules; }
            private set {
                if (!Equals(_jobRules, value)) {
                    // The old job's items are cleared and its handler is unhooked before the swap,
                    // so events from the old job cannot schedule rebuilds for the new one.
                    if (_jobRules != null) {
                        CleanerItems_Clear();

                        _jobRules.JobChanged -= _jobRules_JobChanged;
                    }

                    _jobRules = value;

                    if (_jobRules != null) {
                        _jobRules.JobChanged += _jobRules_JobChanged;

                        // Rebuilds the items from the new job's cleaner references right away,
                        // without waiting for a tick.
                        CleanerItems_Refresh();
                    }
                    RaisePropertyChanged("JobRules");
                }
            }

        }

        public CleanerItemCollection CleanerItems { get { return _cleanerItems; } }



        // Data Cleaner Properties
        public PageEditorCleanerModel CleanerContainer {
            get { return _cleanerContainer; }
            // Set on every tick to the current page when that page is a cleaner editor, and to
            // null otherwise.
            private set {
                if (!Equals(_cleanerContainer, value)) {
                    _cleanerContainer = value;

                    RaisePropertyChanged("CleanerContainer");
                }
            }
        }
        public CleanRule_Base CleanerRule {
            get { return _cleanerRuleCurrent; }
            private set {
                if (!Equals(_cleanerRuleCurrent, value)) {
                    _cleanerRuleCurrent = value;

                    // Hands the rule to the side panel first, because the source-grid highlights
                    // below come from the panel's current selectors.
                    PanelJobContextModel panelCell = _currentSidePanel as PanelJobContextModel;
                    if (panelCell != null)
                        panelCell.CurrentCleanerRule = _cleanerRuleCurrent;

                    // The `as` binds tighter than `??`, so each line falls back to the selected
                    // rule itself only when it has the matching type. For example, with a column
                    // selector selected and no panel column selector, ColumnSelector becomes that
                    // rule and CellOperation becomes null. Without a panel, all four become null.
                    _sourceGridModel.ColumnSelector = panelCell?.CurrentCleanerColumnSelector
                        ?? panelCell?.CurrentCleanerRule as RuleSelectionColumn_Base;

                    _sourceGridModel.RowHeaderSelector = panelCell?.CurrentCleanerRowSelector as RuleSelectionRow_Header
                        ?? panelCell?.CurrentCleanerRule as RuleSelectionRow_Header;

                    _sourceGridModel.RowSelector = panelCell?.CurrentCleanerRowSelector
                        ?? panelCell?.CurrentCleanerRule as RuleSelectionRow_Base;

                    _sourceGridModel.CellOperation = panelCell?.CurrentCleanerRule as RuleOperationCell_Base;

                    RaisePropertyChanged("CleanerRule");
                }
            }
        }

        // Editor Process Properties
        public DataCleanRules DataCleanerTarget {
            get { return _dataCleanerTarget; }
            private set {
                if (!Equals(_dataCleanerTarget, value)) {
                    _dataCleanerTarget = value;

                    // A new target cleaner picks its first "All" row selector as the row target,
                    // or null when it has none. Setting the target to null leaves
                    // RowSelectorTarget unchanged.
                    if (_dataCleanerTarget != null) {
                        RowSelectorTarget = _dataCleanerTarget.RowSelectors.FirstOrDefault(rs => rs.RuleType == DataApp.Shared.Engine.DataClean.Constant.RuleTypeSelectorRow.All);
                    }

                    RaisePropertyChanged("DataCleanerTarget");
                    RaisePropertyChanged("HaveDataCleanerTarget");
                }
            }
        }
        /// <summary>
        /// Enables every rule-adding command; the add-row-operation command also needs
        /// HaveRowSelectorTarget.
        /// </summary>
        public bool HaveDataCleanerTarget { get { return _dataCleanerTarget != null; } }

        public ColumnSelectorMode ColumnSelectorTarget {
            get { return _columnSelectorTarget; }
            set {
                SetAndNotify<ColumnSelectorMode>(ref _columnSelectorTarget, value);
            }
        }
        public RuleSelectionRow_Base RowSelectorTarget {
            get { return _rowSelectorTarget; }
            set {
                if (!Equals(_rowSelectorTarget, value)) {
                    _rowSelectorTarget = value;

                    RaisePropertyChanged("RowSelectorTarget");
                    RaisePropertyChanged("HaveRowSelectorTarget");
                }
            }
        }
        public bool HaveRowSelectorTarget { get { return _rowSelectorTarget != null; } }


        // ─── Document Model ─────────────────────────────────────────────────────────

        #region Document Model
        public DataBuilderParameters Parameters {
            get { return _builderParameters; }
            set {
                if (!Equals(_builderParameters, value)) {
                    // Moves the page-collection subscription from the old document to the new one.
                    // Any parameters set here must carry a non-null Document.
                    if (_builderParameters != null) {
                        _builderParameters.Document.Pages.CollectionChanged -= OpenJobs_CollectionChanged;
                    }
                    _builderParameters = value;
                    if (_builderParameters != null) {
                        _builderParameters.Document.Pages.CollectionChanged += OpenJobs_CollectionChanged;

                        // New parameters always open the cell-change panel; clearing the
                        // parameters leaves the panel as it is.
                        PanelType = SidePanelType.CellChange;
                    }
                    RaisePropertyChanged("FilesJobEnabled");

                    Window_UpdateHeaders();
                }
            }
        }
        /// <summary>
        /// Null while no parameters are set; many members treat that as "no document".
        /// </summary>
        public IDocumentContainer Document {
            get {
                if (_builderParameters == null)
                    return null;
                return _builderParameters.Document;
            }
        }
        #endregion

        // ─── Source View Model ──────────────────────────────────────────────────────

        #region Source View Model
        public GridModelSource SourceTable { get { return _sourceGridModel; } }
        public TextDocument SourceDocument { get { return _sourceDocument; } }

        public CellSelection StageCellCurrent {
            get { return _stageCellLocation; }
            set {
                // Mirrors the new selection into the preview grid. That sets PreviewCellCurrent,
                // which syncs back here; the exchange stops once SetAndNotify reports no change.
                if (SetAndNotify<CellSelection>(ref _stageCellLocation, value)) {
                    CellChange_SyncTarget(_stageCellLocation);
                }
            }
        }
        #endregion

        // ─── Preview View Model ─────────────────────────────────────────────────────

        #region Preview View Model
        public GridModelTarget PreviewTable { get { return _targetGridModel; } }
        public TextDocument PreviewDocument { get { return _builderDocument; } }

        public FontInfo GridMainFontInfo {
            get { return _gridMainFontInfo; }
            set {
                SetAndNotify<FontInfo>(ref _gridMainFontInfo, value);
            }
        }

        public CellSelection PreviewCellCurrent {
            get { return _previewCellLocation; }
            set {
                // Acts only when a preview table exists and the selection is not empty. It clears
                // the panel's cell, refreshes its prompt, shows the new cell's changes and then
                // moves the source grid to the matching cell.
                if (SetAndNotify<CellSelection>(ref _previewCellLocation, value)) {
                    if (_targetGridModel.DataSource != null) {

                        if (_previewCellLocation.IsEmpty() == false) {
                            CellChange_Clear();
                            CellChange_UpdateMessage();
                            CellChange_Update(_previewCellLocation);
                            CellChange_SyncSource(_previewCellLocation);
                        }
                    }
                }
            }
        }
        #endregion

        // ─── Task Background ────────────────────────────────────────────────────────

        #region Task Background
        public ITracker TaskBackground { get { return _trackerLoadSourceDocument ?? _trackerLoadSourceTable ?? _trackerDataProcess; } }

        // Document Load Background
        public ITracker TaskLoadSourceDocument{
            get { return _trackerLoadSourceDocument; }
            set {
                if (SetAndNotify<ITracker>(ref _trackerLoadSourceDocument, value)) {
                    RaisePropertyChanged("IsLoadingData");
                    RaisePropertyChanged("TaskBackground");
                }
            }
        }

        // Table Load Background
        public ITracker TaskLoadSourceTable {
            get { return _trackerLoadSourceTable; }
            set {
                if (SetAndNotify<ITracker>(ref _trackerLoadSourceTable, value)) {
                    RaisePropertyChanged("IsLoadingData");
                    RaisePropertyChanged("TaskBackground");
                }
            }
        }
        /// <summary>
        /// Follows only the table-load tracker; a source text load still running does not count.
        /// False when no tracker is set.
        /// </summary>
        public InvertableBool IsLoadingData {
            get {
                if (_trackerLoadSourceTable == null)
                    return false;
                return (InvertableBool)!_trackerLoadSourceTable.IsCompleted();
            }
        }

        public ITracker TaskProcessData {
            get { return _trackerDataProcess; }
            set {
                if (SetAndNotify<ITracker>(ref _trackerDataProcess, value)) {
                    RaisePropertyChanged("IsProcessingData");
                    RaisePropertyChanged("TaskBackground");
                }
            }
        }
        /// <summary>
        /// False when no processing tracker is set; otherwise true until that tracker completes.
        /// </summary>
        public InvertableBool IsProcessingData {
            get {
                if (_trackerDataProcess == null)
                    return false;
                return (InvertableBool)!_trackerDataProcess.IsCompleted();
            }
        }
        public InvertableBool HaveStatusMessageSource {
            get {
                return (InvertableBool)!string.IsNullOrEmpty(_statusMessageSource);
            }
        }

        public string StatusMessageSource {
            get {
                return _statusMessageSource;
            }
            set {
                // The old length is read before assignment so that HaveStatusMessageSource is
                // raised only when the message switches between empty and non-empty. For example,
                // "" to "Error" raises it, and "A" to "B" does not.
                int intStart = _statusMessageSource.Length;
                
                value = value ?? string.Empty;
                if (SetAndNotify<string>(ref _statusMessageSource, value)) {
                    if ((intStart != 0 && _statusMessageSource.Length == 0)
                        || (intStart == 0 && _statusMessageSource.Length != 0))
                        RaisePropertyChanged("HaveStatusMessageSource");
                }
            }
        }

        #endregion

        public int? SourceColumnCount => _sourceGridModel.DataSource?.Columns.Count;
        public int? SourceRowCount => _sourceGridModel.DataSource?.Rows.Count;
        public int? ProcessedColumnCount => _targetGridModel.DataSource?.Columns.Count;
        public int? ProcessedRowCount => _targetGridModel.DataSource?.Rows.Count;
        /// <summary>
        /// Converts the stored duration to seconds; for example, 2500 gives 2.5.
        /// </summary>
        public decimal? ProcessingTime => _intProcessDataTime == null ? null : ((decimal)_intProcessDataTime) / 1000.0m;
        public decimal? RowsPerSecond {
            get {
                // Null when there is no preview table or the time is null or 0; a null time makes
                // the lifted comparison false. For example, 500 rows in 2000 gives 500 / 2 = 250.
                if (_targetGridModel.DataSource != null && _intProcessDataTime > 0) {
                    decimal? rows = _targetGridModel.DataSource?.Rows.Count;
                    decimal? secs = _intProcessDataTime == null ? null : ((decimal)_intProcessDataTime) / 1000.0m;

                    if (rows != null && secs != null)
                        return rows / secs;
                }
                return null;
            }
        }

        #region Exit
        /// <summary>
        /// Always allows the window to close.
        /// </summary>
        public bool ConfirmClose() {
            return true;
        }
        public void RefreshSettings() {
            // Reads the grid font from user settings; the setter notifies bindings.
            GridMainFontInfo = General.FontRead(AppFacilities.UserSettings, "Appearance/GridMain/Font");
        }
        #endregion

        // ─── Timer Tick ─────────────────────────────────────────────────────────────

        #region Timer Tick
        private void _timerUpdate_Tick(object sender, EventArgs e) {
            // Nothing happens until the document's side panel is a preview container. The
            // remaining steps run in a fixed order: detect the descriptor, queue a rebuild, react
            // to cleaner edits, rebuild, track the editor, pick the target, then load or process.
            ISidePanelPreviewContainer schema = Document?.SidePanelCurrent as ISidePanelPreviewContainer;
            PageEditorCleanerModel cleaner = Document?.PageCurrent as PageEditorCleanerModel;

            // Check for file settings
            if (schema == null)
                return;

            // Check for next data document.
            if (!Equals(schema.CurrentDescriptor?.ID, BuilderDescriptor?.ID)
                || !Equals(schema.CurrentDescriptor?.Created, BuilderDescriptor?.Created)) {

                // The job comes from the side panel, or else from the current page when that page
                // is a job editor.
                JobContainer = schema.JobContainer ?? Document?.PageCurrent as PageEditorJobModel;
                // A descriptor counts as new when either its ID or its Created value differs, so
                // reselecting the same ID with a new Created value also reloads.
                BuilderDescriptor = schema.CurrentDescriptor?.Clone();

                _loadDataPending = true;
                // Marks processing as immediate, but the load below takes priority. Processing
                // therefore runs against the new table only after the load tracker has cleared.
                _flagDataProcess.MarkChangeImmediate();
            }

            // Has document changed
            if (_documentPageChangeCount != Document?.Pages.ChangeCount)
            {
                // Open pages decide whether a cleaner comes from an editor or from the cache, so
                // any change to the page list schedules a rebuild.
                _documentPageChangeCount = Document?.Pages.ChangeCount;
                _refreshCleaners = true;
            }

            // Rule edits inside any cleaner queue a debounced reprocess and repaint the selector
            // highlights in the source grid; the main window's tabs hear of them too, as a rule
            // added here while no Cleaner page is current reaches no editor.
            if (_cleanerItems != null && _cleanerItems.HasAnyCleanerChanged()) {
                _flagDataProcess.MarkChange();
                _sourceGridModel.RefreshSelectors();
                Document.OnCleanerChanged(cleaner);
            }

            // Refesh Cleaners
            if (_refreshCleaners) {
                // The flag is cleared before the rebuild so that a JobChanged raised during the
                // rebuild schedules another rebuild on a later tick.
                _refreshCleaners = false;
                CleanerItems_Refresh();
            }

            // Handle current cleaner
            CleanerContainer = cleaner;
            // Null when the current page is not a cleaner editor; the CleanerRule setter then
            // resets the source-grid highlights.
            CleanerRule = cleaner?.Editor?.EditRuleSelected;

            // Update Target cleaner if modified
            if (_cleanerItems != null && _cleanerItemChangeCount != _cleanerItems.ChangeCount) {
                _cleanerItemChangeCount = _cleanerItems.ChangeCount;

                // The target is the first item marked IsTarget, or null when none is marked.
                DataCleanerTarget = (_cleanerItems
                    ?.Where(item => item.IsTarget)
                    .Select(item => item.DataCleaner)
                    .FirstOrDefault( ));
            }

            // Handle source refresh
            if (TaskLoadSourceTable == null && TaskProcessData == null) { 

                // Nothing starts while a table load or processing task is running. PerformChange
                // is called only when no load is pending, so a queued reprocess survives the load
                // and then runs on the newly loaded table.
                if (_loadDataPending) {
                    _loadDataPending = false;
                    StartLoadSourceDocument();
                    StartLoadSourceTable();
                }
                else if (_flagDataProcess.PerformChange()) {
                    StartProcessData();
                }
            }
        }
        #endregion

        // ─── Open Jobs Collection Changed ───────────────────────────────────────────

        #region Jobs Collection Changed
        private void OpenJobs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // The page list changed, so the job-enabled flag may flip and the panel's container
            // link is renewed.
            RaisePropertyChanged("FilesJobEnabled");

            CellChange_UpdateLinks();
        }
        /// <summary>
        /// Only inserts, removals and clears in the cleaner reference collection schedule a
        /// rebuild; the tick performs it. Other containers, other actions and null arguments match
        /// no case.
        /// </summary>
        private void _jobRules_JobChanged(JobRules sender, JobChangeEventArgs args) {
            switch (args?.Container) {
                case CleanerReferenceCollection references:
                switch (args.Action) {
                    case JobChangeAction.Insert:
                    case JobChangeAction.Remove:
                    case JobChangeAction.Clear:
                    _refreshCleaners = true;
                    break;
                }
                break;
            }
        }
        #endregion

        // ─── Source Document Loader ─────────────────────────────────────────────────

        #region Source Document Loader
        private void StartLoadSourceDocument() {
            // The tick calls this before StartLoadSourceTable, so this check still sees the state
            // from before the new table load. An error descriptor shows its error text, a text
            // source loads its first lines in the background, and any other source empties the
            // text.
            if (!IsLoadingData) {
                ErrorSourceDescriptor error = _fileCleanBuilder?.Source as ErrorSourceDescriptor;

                if (error != null) {
                    _sourceDocument.Text = error.Error.ToString();
                }
                else {
                    ISourceDescriptorText sourceText = _fileCleanBuilder?.Source as ISourceDescriptorText;

                    if (sourceText != null) {
                        LoadSourceTextParams actionParams = new LoadSourceTextParams();

                        actionParams.Source = sourceText;
                        actionParams.LineCount = _builderRowCount;

                        TaskLoadSourceDocument
                            = Messenger.Start<
                                    LoadSourceTextAction,
                                    LoadSourceTextParams,
                                    LoadSourceTextResult>(
                                actionParams,
                                AsyncLoadSourceDocumentComplete);
                    }
                    else {
                        _sourceDocument.Text = string.Empty;
                    }
                }

                CellChange_Clear();
                CellChange_UpdateMessage();
                Window_UpdateHeaders();
            }
        }
        private void CancelLoadSourceDocument() {
            if (_trackerLoadSourceTable != null) {
                _trackerLoadSourceTable.Cancel();
            }
        }
        private void AsyncLoadSourceDocumentComplete(ITracker<LoadSourceTextResult> tracker) {
            // The completion can arrive off the UI thread, so it is queued to the dispatcher
            // before the document is touched.
            Delegate methodComplete = new Action<ITracker<LoadSourceTextResult>>(SyncLoadSourceDocumentComplete);
            
            // Calls Sync on UI Thread
            Application.Current.Dispatcher.BeginInvoke(methodComplete, tracker);
        }
        private void SyncLoadSourceDocumentComplete(ITracker<LoadSourceTextResult> tracker) {
            // The tracker is cleared first so the busy state ends even if reading Result throws;
            // in that case the text is emptied.
            TaskLoadSourceDocument = null;
            try {
                LoadSourceTextResult sourceResult = null;

                sourceResult = tracker.Result;
                if (sourceResult != null) {
                    _sourceDocument.Text = sourceResult.Result;
                }
                else {
                    _sourceDocument.Text = string.Empty;
                }
            }
            catch (Exception ) {
                _sourceDocument.Text = string.Empty;
            }

            Window_UpdateHeaders();
        }
        #endregion

        // ─── Source Table Loader ────────────────────────────────────────────────────

        #region Source Table Loader
        private void StartLoadSourceTable() {
            // An error descriptor puts its message in the status line and drops the grid context.
            // A real source loads up to _builderRowCount rows in the background, and no source
            // drops the context.
            if (!IsLoadingData) {
                ErrorSourceDescriptor error = _fileCleanBuilder?.Source as ErrorSourceDescriptor;

                if (error != null) {
                    StatusMessageSource = "Source Error:\n" + error.Error.Message;
                    _sourceGridModel.ContextDirect = null;
                }
                else if (_fileCleanBuilder?.Source != null) {
                    LoadBufferTableParams actionParams = new LoadBufferTableParams();

                    actionParams.Source = _fileCleanBuilder.Source;
                    actionParams.RowCount = _builderRowCount;

                    TaskLoadSourceTable
                        = Messenger.Start<
                                LoadBufferTableAction,
                                LoadBufferTableParams,
                                LoadBufferTableResult>(
                            actionParams,
                            AsyncLoadSourceTableComplete);
                }
                else {
                    _sourceGridModel.ContextDirect = null;
                }

                CellChange_Clear();
                CellChange_UpdateMessage();
                Window_UpdateHeaders();
            }
        }
        private void CancelLoadSourceTable() {
            if (_trackerLoadSourceTable != null) {
                _trackerLoadSourceTable.Cancel();
            }
        }
        private void AsyncLoadSourceTableComplete(ITracker<LoadBufferTableResult> tracker) {
            Delegate methodComplete = new Action<ITracker<LoadBufferTableResult>>(SyncLoadSourceTableComplete);
            // The duration is recorded before marshalling and may be set off the UI thread.
            _intLoadDataTime = tracker.Duration;

            // Calls Sync on UI Thread
            Application.Current.Dispatcher.BeginInvoke(methodComplete, tracker);
        }
        private void SyncLoadSourceTableComplete(ITracker<LoadBufferTableResult> tracker) {
            TaskLoadSourceTable = null;
            try {
                LoadBufferTableResult sourceResult = null;

                sourceResult = tracker.Result;
                if (sourceResult != null) {
                    // The source grid's processing context holds every current cleaner together
                    // with the loaded table. Cleaners added later reach the grid only after the
                    // next load.
                    DataCleanRules[] cleaners = _cleanerItems
                                                    ?.Select(hand => hand.DataCleaner)
                                                    .ToArray( );

                    _sourceGridModel.ContextDirect = new ProcessorContextDirect(
                        new DataCleanExecutorDirect(cleaners),
                        sourceResult.Result);
                }
                else {
                    _sourceGridModel.ContextDirect = null;
                }
                
                // A successful result, even a null one, clears any earlier error message.
                StatusMessageSource = string.Empty;
            }
            catch (Exception err) {
                StatusMessageSource = "Unable to fetch source:\n" + err.Message;
                _sourceGridModel.ContextDirect = null;
            }

            // Runs after every outcome so the columns fit whatever the grid now holds.
            _sourceGridModel.AutoSizeColumns(true);

            RaisePropertyChanged("SourceColumnCount");
            RaisePropertyChanged("SourceRowCount");

            Window_UpdateHeaders();
        }
        #endregion

        // ─── Table Generator ────────────────────────────────────────────────────────

        #region Document Generator
        private void StartProcessData() {
            // The preview processes the rows already loaded into the source grid rather than
            // reading the source again. Every cleaner item is passed in list order, with the empty
            // cleaner as a fallback when no list exists.
            if (!IsProcessingData) {
                if (_fileCleanBuilder != null) {
                    DataCleanRules[] eclean
                        = _cleanerItems?.Select(hand => hand.DataCleaner).ToArray()
                            ?? new DataCleanRules[] { _dataCleanerEmpty };

                    ProcessPreviewTableParams processParams = new ProcessPreviewTableParams {
                        Source = new BufferSourceDescriptor( // use sourceModels data
                        new BufferTableSourceContainer {
                            BufferTable = _sourceGridModel.DataSource
                        },
                        new BufferSourceInstance( )
                    ),
                        Target = _fileCleanBuilder.Target,
                        DataCleaners = eclean
                    };

                    TaskProcessData
                        = Messenger.Start<
                                ProcessPreviewTableAction,
                                ProcessPreviewTableParams,
                                ProcessPreviewTableResult>(
                            processParams,
                            AsyncProcessDataComplete);
                }
                else {
                    PreviewTable.DataSource = null;
                    _builderDocument.Text = string.Empty;
                }

                CellChange_Clear();
                CellChange_UpdateMessage();
                Window_UpdateHeaders();
            }
        }
        private void CancelProcessData() {
            if (_trackerDataProcess != null) {
                _trackerDataProcess.Cancel();
            }
        }
        private void AsyncProcessDataComplete(ITracker<ProcessPreviewTableResult> tracker) {
            ProcessPreviewTableResult sourceResult = null;
            try {
                // Any exception from Result is swallowed, so a failed run arrives as a null result
                // and clears the preview table.
                sourceResult = tracker.Result;
            }
            catch (Exception) {
            }

            Delegate methodComplete = new Action<ProcessPreviewTableResult>(SyncProcessDataComplete);
            _intProcessDataTime = tracker.Duration;

            // Calls Sync on UI Thread
            Application.Current.Dispatcher.BeginInvoke(methodComplete, sourceResult);
        }
        private void SyncProcessDataComplete(ProcessPreviewTableResult sourceResult) {
            TaskProcessData = null;
            // A null result clears the table but leaves the previous preview text in place.
            if (sourceResult != null) {
                _targetGridModel.DataSource = sourceResult.ResultTable;
                _builderDocument.Text = sourceResult.ResultText;
            }
            else {
                _targetGridModel.DataSource = null;
            }
            _targetGridModel.AutoSizeColumns(true);

            RaisePropertyChanged("ProcessedColumnCount");
            RaisePropertyChanged("ProcessedRowCount");
            RaisePropertyChanged("ProcessingTime");
            RaisePropertyChanged("RowsPerSecond");

            Window_UpdateHeaders();
        }
        #endregion

        // ─── Update Methods ─────────────────────────────────────────────────────────

        #region Update Methods
        private void Window_UpdateTitle() {
            InstanceTitle = TitleHelper.MakeApplicationTitle("Garridor Data Stream", "Data Builder", string.Empty, false);
        }
        private void Window_UpdateHeaders() {
            
            // A missing source and an error source both show "No Source" in both headers.
            if (_fileCleanBuilder?.Source == null || _fileCleanBuilder?.Source is ErrorSourceDescriptor) {
                TableSourceTitle = "No Source";
                TableProcessedTitle = "No Source";
            }
            else {
                string strSourceText = "Source";
                string strProcessText = "Processed";

                if (SourceTable.DataSource != null && !IsLoadingData) {
                    // For example, a loaded table of 120 rows gives "Source: <target name> - 120
                    // rows"; while the table is missing or still loading, the header ends in "-
                    // loading".
                    TableSourceTitle = string.Format("{0}: {1} - {2} rows", strSourceText, _fileCleanBuilder?.TargetName, SourceTable.DataSource.Rows.Count);
                }
                else {
                    TableSourceTitle = strSourceText + ": " + _fileCleanBuilder?.TargetName + " - loading";
                }

                // The processed header gains " (No Cleaner)" only when the item collection is
                // null.
                if (CleanerItems == null) {
                    strProcessText += " (No Cleaner)";
                }
                if (PreviewTable.DataSource != null && !IsProcessingData) {
                    TableProcessedTitle = string.Format("{0}: {1} - {2} rows", strProcessText, _fileCleanBuilder?.TargetName, PreviewTable.DataSource.Rows.Count);
                }
                else {
                    TableProcessedTitle = strProcessText + ": " + _fileCleanBuilder?.TargetName + " - processing";
                }
            }
        }
        #endregion

        // ─── Cleaner Items ──────────────────────────────────────────────────────────

        #region Cleaner Items
        private void CleanerItems_Refresh() {
            // Remembers the current target's reference ID so the same cleaner can be marked as
            // target again after the rebuild. When none was marked, the default Guid is passed.
            if (_jobRules == null)
                return;

            // Get previous target ID.
            Guid idPrevious = _cleanerItems
                .Where(item => item.IsTarget)
                .Select(item => item.Reference.ID)
                .FirstOrDefault();

            CleanerItems_Clear( );
            // Forces the tick to pick DataCleanerTarget again from the rebuilt list.
            _cleanerItemChangeCount = -1;

            var active = _jobRules.CleanerReferences
                .Where(cref => cref.Enabled && cref.IsExecutable);

            // Only enabled, executable references are used, and Document must exist here. A
            // cleaner open in an editor page is used through a clone of that page's handle and
            // flagged true. An open page without a DataCleaner is skipped, and a closed cleaner
            // comes from the shared cache flagged false.
            foreach (CleanerReference cref in active) {
                CleanerItem item = null;
                int intIndexOpen = OpenPageHelper.IndexOfCleanerReference(Document.Pages, cref);

                if (intIndexOpen != -1) {
                    if (Document.Pages[intIndexOpen] is PageEditorCleanerModel pageCleaner) {
                        if (pageCleaner.DataCleaner != null) {
                            item = new CleanerItem(cref, pageCleaner.CleanerHandle.Clone( ), true);
                        }
                    }
                }
                else {
                    item = new CleanerItem(cref,
                        SharedResources.OpenCleanerCache.Open(cref),
                        false);
                }
                if (item != null)
                    _cleanerItems.Add(item);
            }

            // CheckTarget receives the remembered ID, and the panel is relinked to the rebuilt
            // list.
            _cleanerItems.CheckTarget(idPrevious);
            CellChange_UpdateLinks( );
        }
        private void CleanerItems_Clear() {
            _cleanerItems.Clear();
        }
        #endregion

        // ─── Cell Properties ────────────────────────────────────────────────────────

        #region Cell Properties
        private void CellChange_SyncSource(CellSelection cellSelection) {
            // Cells are matched by column and row IDs rather than positions, because cleaners add,
            // remove and move columns and rows. For example, preview column 3 may be source column
            // 1; a column that a cleaner added has no source ID, so no sync happens.
            if (_sourceGridModel.DataSource != null && _targetGridModel.DataSource != null) {
                IDataColumn column = _targetGridModel.DataSource.Columns[cellSelection.Bounds.LeftColumn]; ;
                IDataRow row = _targetGridModel.DataSource.Rows[cellSelection.Bounds.TopRow];
                int intIndexColumn = _sourceGridModel.DataSource.Columns.FindIDIndex(column.ID);
                int intIndexRow = _sourceGridModel.DataSource.Rows.FindIDIndex(row.ID);

                if (intIndexColumn != -1 && intIndexRow != -1) {
                    // Setting StageCellCurrent starts the reverse sync, which ends when the
                    // preview selection is unchanged.
                    Cell cellNew = new Cell(intIndexColumn, intIndexRow);
                    StageCellCurrent = new CellSelection(cellNew);

                    _sourceGridModel.ScrollModelIntoView(cellNew);
                }
            }
        }
        private void CellChange_SyncTarget(CellSelection cellSelection) {
            if (_sourceGridModel.DataSource != null && _targetGridModel.DataSource != null) {
                // The same ID matching runs in the opposite direction; only the top-left cell of
                // the selection is used.
                IDataColumn column = _sourceGridModel.DataSource.Columns[cellSelection.Bounds.LeftColumn]; ;
                ITextRow row = _sourceGridModel.DataSource.Rows[cellSelection.Bounds.TopRow];
                int intIndexColumn = _targetGridModel.DataSource.Columns.FindIDIndex(column.ID);
                int intIndexRow = _targetGridModel.DataSource.Rows.FindIDIndex(row.ID);

                if (intIndexColumn != -1 && intIndexRow != -1) {
                    Cell cellNew = new Cell(intIndexColumn, intIndexRow);
                    PreviewCellCurrent = new CellSelection(cellNew);

                    _targetGridModel.ScrollModelIntoView(cellNew);
                }
            }
        }
        #endregion

        #region Cell Chnage
        private void CellChange_UpdateLinks() {
            ISidePanelJobContext sideExtras = SidePanelCurrent as ISidePanelJobContext;

            if (sideExtras != null) {
                // Gives the side panel this model as its container, so the panel can reach the
                // cleaners and commands.
                sideExtras.Container = this;
            }
        }

        private bool CellChange_Update(CellSelection cellSelection) {
            ISidePanelJobContext panelCellChange = SidePanelCurrent as ISidePanelJobContext;

            // Shows the top-left cell of the selection in the panel. It needs a preview table, a
            // cleaner collection, a selection and a cell-change panel, and returns false in every
            // case.
            if (_targetGridModel.DataSource != null && CleanerItems != null && cellSelection != null && panelCellChange != null) {
                IDataColumn column = _targetGridModel.DataSource.Columns[cellSelection.Bounds.LeftColumn]; ;
                IDataRow row = _targetGridModel.DataSource.Rows[cellSelection.Bounds.TopRow];

                panelCellChange.SetCell(_targetGridModel.DataSource, column, row);
            }
            return false;
        }
        private void CellChange_Clear() {
            ISidePanelJobContext panelCellChange = SidePanelCurrent as ISidePanelJobContext;

            // Safe to call with no panel open.
            panelCellChange?.ClearCell( );
        }
        private void CellChange_UpdateMessage() {
            ISidePanelJobContext panelCellChange = SidePanelCurrent as ISidePanelJobContext;

            if (panelCellChange != null) {
                string strMessage = string.Empty;

                // Prompts are checked in priority order: first a missing source, then no cleaners,
                // then no selected cell. When all three are present, an empty message is sent.
                if (_sourceGridModel.DataSource == null)
                    strMessage = "Please select a data source.";
                else if (CleanerItems == null || CleanerItems.Count == 0)
                    strMessage = "Please add a Data Cleaner.";
                else if (_previewCellLocation == null || _previewCellLocation.IsEmpty())
                    strMessage = "Please select a cell.";

                panelCellChange.UpdateMessage(strMessage);
            }
        }
        #endregion

        // ─── Enquums ────────────────────────────────────────────────────────────────
        #region Enquums

        public enum ColumnSelectorMode { AllColumns, RangeName, RangeIndex, ListName, ListIndex }
        /// <summary>
        /// Values as ints 0 and 1, exposed through PageIndexBuffer.
        /// </summary>
        private enum PageIDBuffer { Table, Source}
        #endregion
    }
}
