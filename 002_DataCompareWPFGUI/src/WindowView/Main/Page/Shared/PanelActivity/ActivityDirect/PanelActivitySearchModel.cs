/*
 * Drives a search-and-replace panel over a grid document. A cell rule, chosen by a code, is loaded
 * from JSON, shown in an editor view model and handed to a shared processor context, which both
 * draws highlights and tests cells. The navigation commands walk an iterator over headers, cells
 * or both within the search bounds and select each match, while the replace commands start an
 * apply action on the page. Each change to the rule, scope, header/body choice or document
 * restarts a background match count. Only the latest count's result, marshalled back to the
 * dispatcher thread, is kept.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Input;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Constant;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Rules;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using DataApp.Shared.WPFGUI.EditorCleaner.Interface;
using DataApp.Shared.WPFGUI.EditorCleanerGroup.Mapper;
using DataApp.Shared.WPFGUI.EditorDataCleaner;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Direct.Macro;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;
using DataCompare.Engine.Helper;
using DataCompare.WPFGUI.Messages.Constant;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect.Effects;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.Shared;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Collections.List.Indexed;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect
{
    public class PanelActivitySearchModel : BasePanelActivityModel, IActivityPanelNavigable
    {
        /// <summary>
        /// Subfolder name under the user data path where each rule type is saved as its own JSON
        /// file.
        /// </summary>
        private readonly string _rootStorePath;
        private string _currentRuleCode = string.Empty;
        /// <summary>
        /// Holds the rule being edited and raises CleanerChanged when the user edits it, which
        /// refreshes the preview and the count.
        /// </summary>
        private DataCleanCellRuleHost _ruleHost;

        private bool _enableReplace = true;
        private IEditorPanel _currentCenterPanel;
        /// <summary>
        /// Shared by the highlight effect and IsCellMatch, so the painted matches and the navigated
        /// matches come from the same processor; CellProcessor is null while no rule is hosted.
        /// </summary>
        private readonly ProcessorContextRule _processorContext;
        /// <summary>
        /// One effect instance is added to both the header and the cell effect lists, so one set of
        /// flags controls both.
        /// </summary>
        private readonly SearchHighlightEffect _searchHighlight;
        private event System.EventHandler _searchChanged;
	    
        private EditScope _editScopeApply = EditScope.Document;
        private bool _headerInclude;
        private bool _bodyInclude = true;
        private bool _wrapSearch;
        private bool _showChanges = true;
        private bool _highlightMatches = true;
        private bool _highlightChanges = true;
        /// <summary>
        /// Copy of the grid selection taken while the scope is Selection, else null; it stays
        /// frozen while navigation moves the live selection.
        /// </summary>
        private CellSelection _selectionSnapShot;
        /// <summary>
        /// True only while a navigation command sets the selection itself, so SelectionChanged
        /// ignores that change.
        /// </summary>
        private bool _inNavigation;
        /// <summary>
        /// Whole-view rectangle passed to CellSelection.FromCell when a match is selected; Empty
        /// while there is no view.
        /// </summary>
        private CellRect _viewBounds = CellRect.Empty;
        /// <summary>
        /// True when the next step should test the current cell before moving; it is cleared after
        /// each hit so repeated Next/Previous steps move on from the match.
        /// </summary>
        private bool _findCurrent = true;

	    
        /// <summary>
        /// Null while a count is pending or none has finished; 0 after a document change starts.
        /// </summary>
        private long? _matchCount;
        private IAnalysisTracker _taskMatchCount;

        
        /// <summary>
        /// Settings load first because the scope, highlight and count steps below read the include
        /// flags. Setting CurrentRuleCode last lets its setter load and host the rule, as the field
        /// starts empty.
        /// </summary>
        public PanelActivitySearchModel(IPageCompare gridView)
            : base(gridView)
        {
            EnvironmentHelper.InDesignMode();

            _rootStorePath = "Search";
            SettingsLoad();

            _ruleHost = new DataCleanCellRuleHost();
            _ruleHost.CleanerChanged += _ruleHost_CleanerChanged;

            _processorContext = new ProcessorContextRule(() => DataView);
            _searchHighlight = new SearchHighlightEffect(_processorContext);

            // The scope starts as Selection only when the grid already has a block selected.
            _editScopeApply = (DocumentPanel != null && DocumentPanel.Selection.IsBlock()) ? EditScope.Selection : EditScope.Document;

            CaptureSelection();
            UpdateViewBounds();

            CurrentRuleCode = ViewSettings.GetValue("LastRule", "text_replace");
        }

        /// <summary>
        /// Saves the options and removes this panel's effects from the grid. Clearing
        /// CurrentCleanerRule also writes the current rule to its file before the host is unhooked.
        /// </summary>
        protected override void DisposeObject()
        {
            SettingsSave();

            if (DocumentPanel != null)
            {
                DocumentPanel.CellEffects.Remove<SearchHighlightEffect>();
                DocumentPanel.ColumnHeaderEffects.Remove<SearchHighlightEffect>();
            }
            CurrentCleanerRule = null;
            if (_ruleHost != null)
            {
                _ruleHost.CleanerChanged -= _ruleHost_CleanerChanged;
                _ruleHost = null;
            }
            EnvironmentHelper.InDesignMode();
            base.DisposeObject();
        }

        #region Public Properties

        public override bool ShowClose
        {
            get { return true; }
        }

        public override string Title
        {
            get
            {
                if (!_enableReplace)
                    return "Search";
                return "Replace";
            }
        }

        public override ActivityPanelType PanelType
        {
            get
            {
                if (!_enableReplace)
                    return ActivityPanelType.Search;
                return ActivityPanelType.Replace;
            }
        }

        public override int MinuminHeight
        {
            get { return 220; }
        }

        /// <summary>
        /// Codes are stored in lower case. Only a real change loads the matching rule and sends a
        /// MsgShowIndex message with index -1.
        /// </summary>
        public string CurrentRuleCode
        {
            get { return _currentRuleCode; }
            set
            {
                value = value?.ToLower();
                if (SetAndNotify(ref _currentRuleCode, value, "CurrentRuleCode"))
                {
                    ShowRule(_currentRuleCode);
                    ApplicationInstance.Current.Mediator.SendOne(this, new MsgShowIndex(_currentRuleCode, -1));
                }
            }
        }

        /// <summary>
        /// Switching between search and replace updates the editor, the scope, the preview and the
        /// titles.
        /// </summary>
        public bool EnableReplace
        {
            get { return _enableReplace; }
            set
            {
                if (SetAndNotify(ref _enableReplace, value, "EnableReplace"))
                {
                    SyncReplaceMode(CurrentCenterPanel);
                    UpdatePreview();

                    RaisePropertyChanged("Title");
                    RaisePropertyChanged("PanelType");
                    RaisePropertyChanged("ActionTitle");
                    // ShowRule is called again in case the code is unchanged and the setter
                    // skipped it: a stored "text_replace_lookup" maps to a lookup rule in replace
                    // mode but to a plain text rule in search mode.
                    CurrentRuleCode = ViewSettings.GetValue("LastRule", "text_replace");
                    ShowRule(_currentRuleCode);
                }
            }
        }

        public string ActionTitle
        {
            get
            {
                if (!_enableReplace)
                    return "Find All";
                return "Replace All";
            }
        }

        /// <summary>
        /// A scope change retakes or drops the selection snapshot before the preview and count read
        /// it, so both use the new bounds.
        /// </summary>
        public EditScope ApplyScope
        {
            get { return _editScopeApply; }
            set
            {
                if(SetAndNotify(ref _editScopeApply, value, "ApplyScope"))
                {
                    CaptureSelection();
                    UpdatePreview();
                    StartMatchCount();
                }
            }
        }

        /// <summary>
        /// Header and body can't both be off. Turning off header while body is off sets
        /// BodyInclude, whose setter then redraws and recounts too.
        /// </summary>
        public bool HeaderInclude
        {
            get { return _headerInclude; }
            set
            {
                if (SetAndNotify(ref _headerInclude, value, "HeaderInclude"))
                {
                    //Always one on
                    if (!_headerInclude && !_bodyInclude)
                        BodyInclude = true;
                    CheckHighlight();
                    DocumentPanel?.RedrawAll();

                    StartMatchCount();
                }
            }
        }

        /// <summary>
        /// Same rule as HeaderInclude, mirrored: clearing body with header off turns header back
        /// on.
        /// </summary>
        public bool BodyInclude
        {
            get { return _bodyInclude; }
            set
            {
                if (SetAndNotify(ref _bodyInclude, value, "BodyInclude"))
                {
                    //Always one on
                    if (!_headerInclude && !_bodyInclude)
                        HeaderInclude = true;
                    CheckHighlight();
                    DocumentPanel?.RedrawAll();

                    StartMatchCount();
                }
            }
        }

        public bool WrapSearch
        {
            get { return _wrapSearch; }
            set { SetAndNotify(ref _wrapSearch, value, "WrapSearch"); }
        }
        
        public bool ShowChanges
        {
            get { return _showChanges; }
            set
            {
                if(SetAndNotify(ref _showChanges, value, "ShowChanges"))
                {
                    UpdatePreview();
                }
            }
        }

        public bool HighlightMatches
        {
            get { return _highlightMatches; }
            set
            {
                if (SetAndNotify(ref _highlightMatches, value, "HighlightMatches"))
                {
                    UpdatePreview();
                    OnSearchChanged();
                }
            }
        }

        public bool HighlightChanges
        {
            get { return _highlightChanges; }
            set
            {
                if (SetAndNotify(ref _highlightChanges, value, "HighlightChanges"))
                {
                    UpdatePreview();
                }
            }
        }

        /// <summary>
        /// Reads the hosted rule as a cell operation rule, so a hosted rule of another kind reads
        /// as null.
        /// </summary>
        public RuleOperationCell_Base CurrentCleanerRule
        {
            get 
            {
                return _ruleHost.HostedCleanerRule as RuleOperationCell_Base;
            }
            // Swapping rules writes the outgoing rule to its file first, so its edits come back
            // when that rule type is picked again. The preview is set before the count starts,
            // because StartMatchCount needs the processor that UpdatePreview puts in the context.
            private set
            {
                if (!Equals(_ruleHost.HostedCleanerRule, value))
                {
                    if (_ruleHost.HostedCleanerRule != null)
                    {
                        // Save the old CleanerRule
                        Rule_ToFile(_ruleHost.HostedCleanerRule);
                    }

                    _ruleHost.HostedCleanerRule = value;

                    UpdatePreview();
                    OnSearchChanged();

                    if (_ruleHost.HostedCleanerRule != null)
                    {
                        CurrentCenterPanel = CleanerViewMapper.CreateEditorViewModel<CleanRule_Base, IEditorPanel>(null, _ruleHost.HostedCleanerRule);
                        StartMatchCount();


                    }
                    else
                    {
                        CurrentCenterPanel = null;
                        StopMatchCount();
                    }       

                    RaisePropertyChanged("CurrentCleanerRule");
                }
            }
        }

        /// <summary>
        /// A new editor panel gets the current replace mode straight away; setting null only
        /// notifies.
        /// </summary>
        public IEditorPanel CurrentCenterPanel
        {
            get { return _currentCenterPanel; }
            private set
            {
                if (!Equals(_currentCenterPanel, value))
                {
                    _currentCenterPanel = value;

                    if (_currentCenterPanel != null)
                    {
                        SyncReplaceMode(_currentCenterPanel);
                    }
                    RaisePropertyChanged("CurrentCenterPanel");
                }
            }
        }

        public long? MatchCount
        {
            get { return _matchCount; }
            private set { SetAndNotify(ref _matchCount, value, "MatchCount"); }
        }
        
        /// <summary>
        /// Replacing the tracker cancels the previous one, so setting null cancels a running count.
        /// </summary>
        public IAnalysisTracker TaskMatchCount
        {
            get { return _taskMatchCount; }
            private set
            {
                if (!Equals(_taskMatchCount, value))
                {
                    //Cancel last
                    if (_taskMatchCount != null)
                    {
                        _taskMatchCount.Cancel();
                    }

                    _taskMatchCount = value;

                    RaisePropertyChanged("TaskMatchCountRunning");
                }
            }
        }

        public bool TaskMatchCountRunning
        {
            get { return _taskMatchCount != null; }
        }

        /// <summary>
        /// Returns null when match highlighting is off, even while a rule is active.
        /// </summary>
        public Regex GetMatchExpression()
        {
            if (!_highlightMatches)
                return null;
            return _processorContext?.CellProcessor?.GetMatchExpression();
        }

        public ProcessorOperationCell_Base CreateCellProcessor()
        {
            return _ruleHost?.HostedCleanerRule?.CreateProcessor() as ProcessorOperationCell_Base;
        }      

        /// <summary>
        /// The frozen selection bounds in Selection scope, otherwise a rectangle over the whole
        /// DataView.
        /// </summary>
        public CellRect GetSearchBounds()
        {
            if (_selectionSnapShot == null)
                return new CellRect(DataView);

            return _selectionSnapShot.Bounds;
        }

        #endregion

        #region Events

        public event System.EventHandler SearchChanged
        {
            add { _searchChanged += value; }
            remove { _searchChanged -= value; }
        }

        /// <summary>
        /// Raised after the rule, its settings or the match highlighting change.
        /// </summary>
        protected virtual void OnSearchChanged()
        {
            if (_searchChanged != null)
                _searchChanged(this, System.EventArgs.Empty);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on first access and reused afterwards.
        /// </summary>
        private RelayCommand _cmdMoveFirst;
        public ICommand CommandMoveFirst
        {
            get { return _cmdMoveFirst ?? (_cmdMoveFirst = new RelayCommand(ActionMoveFirst, CanMoveFirst)); }
        }

        private RelayCommand _cmdMovePrevious;
        public ICommand CommandMovePrevious
        {
            get { return _cmdMovePrevious ?? (_cmdMovePrevious = new RelayCommand(ActionMovePrevious, CanMovePrevious)); }
        }

        private RelayCommand _cmdMoveNext;
        public ICommand CommandMoveNext
        {
            get { return _cmdMoveNext ?? (_cmdMoveNext = new RelayCommand(ActionMoveNext, CanMoveNext)); }
        }

        private RelayCommand _cmdMoveLast;
        public ICommand CommandMoveLast
        {
            get { return _cmdMoveLast ?? (_cmdMoveLast = new RelayCommand(ActionMoveLast, CanMoveLast)); }
        }

        private RelayCommand _cmdUpdateSelected;
        public ICommand CommandUpdateSelected
        {
            get { return _cmdUpdateSelected ?? (_cmdUpdateSelected = new RelayCommand(ActionReplace, CanReplace)); }
        }

        private RelayCommand _cmdUpdateAll;
        public override ICommand CommandUpdateAll
        {
            get { return _cmdUpdateAll ?? (_cmdUpdateAll = new RelayCommand(ActionUpdate, CanUpdate)); }
        }

        /// <summary>
        /// Returns null, so this panel offers no refresh command.
        /// </summary>
        public override ICommand CommandRefresh
        {
            get { return null; }
        }

        #endregion

        #region Actions/Execution

        /// <summary>
        /// Starts at the first position and counts that cell too, so a match there is found. The
        /// selection moves inside the _inNavigation guard so that SelectionChanged keeps the
        /// snapshot and _findCurrent.
        /// </summary>
        private void ActionMoveFirst(object objParam)
        {
            if (DocumentPanel == null)
                return;

            var it = CreateIterator(_wrapSearch);
            if (it == null)
                return;

            it.MoveFirst();
            if (ViewFindHelper.FindNext(it,true, IsCellMatch))
            {
                _findCurrent = false;
                _inNavigation = true;
                DocumentPanel.Selection = CellSelection.FromCell(it.Position, _viewBounds);
                DocumentPanel.GotoCell(it.Position);
                _inNavigation = false;
                DocumentPage?.ShowNotification("SRCH", $"Match found at {DocumentPanel.Selection?.MakeDescription()}");
                return;
            }
            DocumentPage?.ShowNotification("SRCH", "No match found");
        }

        private bool CanMoveFirst(object objParam)
        {
            return (DocumentPanel != null);
        }

        /// <summary>
        /// Steps backwards from the current position; the current cell is tested only when the
        /// selection or rule changed since the last hit.
        /// </summary>
        private void ActionMovePrevious(object objParam)
        {
            if (DocumentPanel == null)
                return;

            var it = CreateIterator(_wrapSearch);
            if (it == null)
                return;

            if (ViewFindHelper.FindPrevious(it,_findCurrent, IsCellMatch))
            {
                _findCurrent = false;
                _inNavigation = true;
                DocumentPanel.Selection = CellSelection.FromCell(it.Position, _viewBounds);
                DocumentPanel.GotoCell(it.Position);
                _inNavigation = false;
                DocumentPage?.ShowNotification("SRCH", $"Match found at {DocumentPanel.Selection?.MakeDescription()}");
                return;
            }
            DocumentPage?.ShowNotification("SRCH", "No match found");
        }

        private bool CanMovePrevious(object objParam)
        {
            return (DocumentPanel != null);
        }

        /// <summary>
        /// Forward counterpart of ActionMovePrevious; with WrapSearch on, the iterator may continue
        /// from the other end of the bounds.
        /// </summary>
        private void ActionMoveNext(object objParam)
        {
            if (DocumentPanel == null)
                return;

            var it = CreateIterator(_wrapSearch);
            if (it == null)
                return;

            if (ViewFindHelper.FindNext(it, _findCurrent, IsCellMatch))
            {
                _findCurrent = false;
                _inNavigation = true;
                DocumentPanel.Selection = CellSelection.FromCell(it.Position, _viewBounds);
                DocumentPanel.GotoCell(it.Position);
                _inNavigation = false;
                DocumentPage?.ShowNotification("SRCH", $"Match found at {DocumentPanel.Selection?.MakeDescription()}");
                return;
            }
            DocumentPage?.ShowNotification("SRCH", "No match found");
        }

        private bool CanMoveNext(object objParam)
        {
            return (DocumentPanel != null);
        }

        /// <summary>
        /// Starts at the last position and searches backwards including that cell, mirroring
        /// ActionMoveFirst.
        /// </summary>
        private void ActionMoveLast(object objParam)
        {
            if (DocumentPanel == null)
                return;

            var it = CreateIterator(_wrapSearch);
            if (it == null)
                return;

            it.MoveLast();
            if (ViewFindHelper.FindPrevious(it, true, IsCellMatch))
            {
                _findCurrent = false;
                _inNavigation = true;
                DocumentPanel.Selection = CellSelection.FromCell(it.Position, _viewBounds);
                DocumentPanel.GotoCell(it.Position);
                _inNavigation = false;
                DocumentPage?.ShowNotification("SRCH", $"Match found at {DocumentPanel.Selection?.MakeDescription()}");
                return;
            }
            DocumentPage?.ShowNotification("SRCH", "No match found");
        }

        private bool CanMoveLast(object objParam)
        {
            return (DocumentPanel != null);
        }

        /// <summary>
        /// Replaces only in the current selection, normally the match just reached by navigation,
        /// whatever ApplyScope says. It does nothing in search-only mode.
        /// </summary>
        private void ActionReplace(object objParam)
        {
            if (DocumentPanel == null)
                return;

            var proc = _ruleHost?.HostedCleanerRule?.CreateProcessor() as ProcessorOperationCell_Base;
            if (proc == null)
                return;

            if (_enableReplace)
            {
                var pnActivity = DocumentPage;
                if (pnActivity == null)
                    return;

                pnActivity.StartCommandAction<CmdActionApplyRuleReplace>(
                    new CmdActionApplyRuleReplace
                    {
                        ApplyScope = EditScope.Selection,
                        IndlcudeHeader = _headerInclude,
                        IndlcudeBody = _bodyInclude
                    }, proc);
            }
        }

        /// <summary>
        /// Disabled without a hosted rule or in search-only mode; otherwise the apply action
        /// decides from the page's action context.
        /// </summary>
        private bool CanReplace(object objParam)
        {
            if (_ruleHost?.HostedCleanerRule == null)
                return false;

            var pnActivity = DocumentPage;
            if (_enableReplace)
            {
                return (CmdActionApplyRuleReplace.CanExecute(pnActivity?.ActionContext, objParam));
            }
            return false;
        }

        /// <summary>
        /// Replace All uses the panel's scope and include flags. The processor is created fresh for
        /// the action instead of reusing the preview's.
        /// </summary>
        private void ActionUpdate(object objParam)
        {
            if (DocumentPanel == null)
                return;

            var proc = _ruleHost?.HostedCleanerRule?.CreateProcessor() as ProcessorOperationCell_Base;
            if (proc == null)
                return;

            if (_enableReplace)
            {
                switch (_editScopeApply)
                {
                    case EditScope.Selection:
                    case EditScope.Document:
                        {
                            var pnActivity = DocumentPage;
                            if (pnActivity == null)
                                return;

                            pnActivity.StartCommandAction<CmdActionApplyRuleReplace>(
                                new CmdActionApplyRuleReplace
                                {
                                    ApplyScope = _editScopeApply,
                                    IndlcudeHeader = _headerInclude,
                                    IndlcudeBody = _bodyInclude
                                }, proc);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Each scope gives the same answer; only the rule, the mode and the action context decide.
        /// </summary>
        private bool CanUpdate(object objParam)
        {
            if (_ruleHost?.HostedCleanerRule == null)
                return false;

            var pnActivity = DocumentPage;
            if (_enableReplace)
            {
                switch (_editScopeApply)
                {
                    case EditScope.Selection:
                    case EditScope.Document:
                    default:
                        return (CmdActionApplyRuleReplace.CanExecute(pnActivity?.ActionContext, objParam));
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Writes the hosted rule to its file and the options to the view settings.
        /// </summary>
        public override void SaveState()
        {
            if (_ruleHost.HostedCleanerRule != null)
                Rule_ToFile(_ruleHost.HostedCleanerRule);
            SettingsSave();
        }

        public override void LoadState()
        {
            SettingsLoad();
        }

        #region Actions/Events

        /// <summary>
        /// Returning false means the panel does no periodic work.
        /// </summary>
        protected override bool PeriodCallback()
        {
            return false;
        }

        /// <summary>
        /// Effects are removed from the outgoing grid before DocumentPanel changes; the count shows
        /// 0 until the new document is counted.
        /// </summary>
        protected override void OnDocumentChanging()
        {
            if (DocumentPanel != null)
            {
                DocumentPanel.CellEffects.Remove<SearchHighlightEffect>();
                DocumentPanel.ColumnHeaderEffects.Remove<SearchHighlightEffect>();
                DocumentPanel.RedrawAll();
            }
            MatchCount = 0L;

            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            // Another document's selection replaces the frozen one, and its cell is tested first.
            _findCurrent = true;
            CaptureSelection();
            UpdatePreview();
            UpdateViewBounds();
            if (DocumentPanel != null)
                CheckHighlight();

            StartMatchCount();
            base.OnDocumentChanged();
        }

        /// <summary>
        /// Unlike OnDocumentChanged, the rule preview and _findCurrent are kept, so a reload keeps
        /// the search position.
        /// </summary>
        protected override void OnDocumentLoaded()
        {
            // A reload keeps the frozen block, clipped to the rows and columns the file has now.
            _selectionSnapShot = _selectionSnapShot?.CheckSelection(DataView);
            UpdateViewBounds();
            if (DocumentPanel != null)
                CheckHighlight();

            StartMatchCount();
            base.OnDocumentChanged();
        }

        /// <summary>
        /// Puts the highlight back on the grid, which OnDeActivated removed.
        /// </summary>
        protected override void OnActivated()
        {
            if (DocumentPanel != null)
                CheckHighlight();

            base.OnActivated();
        }

        /// <summary>
        /// Takes the highlight off while the panel is inactive, so the grid shows no stale matches.
        /// </summary>
        protected override void OnDeActivated()
        {
            if (DocumentPanel != null)
            {
                DocumentPanel.CellEffects.Remove<SearchHighlightEffect>();
                DocumentPanel.ColumnHeaderEffects.Remove<SearchHighlightEffect>();
            }

            base.OnDeActivated();
        }

        /// <summary>
        /// A finished replace changes cell text, so the count is started again.
        /// </summary>
        protected override void OnAsyncAction(ICommandAction commandAction, ExecutionType execution)
        {
            switch(execution)
            {
                case ExecutionType.Complete:
                    //Redo the match count on main thread
                    StartMatchCount();
                    break;
            }
            base.OnAsyncAction(commandAction, execution);
        }

        /// <summary>
        /// Changes made by the navigation commands return early. A user selection makes the next
        /// step test the current cell and retakes the snapshot. In Selection scope the preview and
        /// count run later at Input priority, letting the selection settle first.
        /// </summary>
        protected override void SelectionChanged()
        {
            if(_inNavigation)
                return;

            _findCurrent = true;

            CaptureSelection();

            if(_editScopeApply == EditScope.Selection)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Action(()=>
                 {
                     UpdatePreview();
                     StartMatchCount();
                 }));
            }              
        }

        #endregion

        /// <summary>
        /// Each edit to the rule makes the next step test the current cell. The preview and count
        /// are deferred to the dispatcher, so they run after the change event returns.
        /// </summary>
        private void _ruleHost_CleanerChanged(object sender, DataApp.Shared.Engine.DataClean.Events.CleanerChangeEventArgs args)
        {
            _findCurrent = true;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Action(() =>
            {
                UpdatePreview();
                OnSearchChanged();
                StartMatchCount();
            }));
        }
        

        #region Rule Handling
        
        /// <summary>
        /// Maps a code to a rule type, loads that rule from its file or creates a new one, and
        /// hosts it. Unknown codes fall back to Text_Replace, for example "foo" gives a text
        /// replace rule. If the mapped type is already hosted, nothing reloads.
        /// </summary>
        private void ShowRule(string strRuleType)
        {
            if (string.IsNullOrEmpty(strRuleType))
                return;

            RuleOperationCell_Base cdNew = null;

            // Get the right code type of the passed editor name
            RuleTypeOperatorCell cdRule;
            switch (strRuleType.ToLower())
            {
                default:
                case "text_replace":
                    cdRule = RuleTypeOperatorCell.Text_Replace;
                    break;

                case "number_replace":
                    cdRule = RuleTypeOperatorCell.Numbers_Replace;
                    break;
                
                case "datetime_replace":
                    cdRule = RuleTypeOperatorCell.DateTime_Replace;
                    break;

                // Lookup replacement is offered only in replace mode; in search mode the code maps
                // to plain text replace.
                case "text_replace_lookup":
                    if (_enableReplace)
                        cdRule = RuleTypeOperatorCell.Text_Replace_Lookup;
                    else
                        cdRule = RuleTypeOperatorCell.Text_Replace;
                    break;
            }

            // For showing only once
            if (cdRule != CurrentCleanerRule?.RuleType)
            {
                // Load rule from file, if don't worked try to create it new
                switch (cdRule)
                {
                    case RuleTypeOperatorCell.Text_Replace:
                        cdNew = Rule_FromFile(() => new RuleOperationCell_TextReplace());
                        break;

                    case RuleTypeOperatorCell.Numbers_Replace:
                        cdNew = Rule_FromFile(() => new RuleOperationCell_NumbersReplace());
                        break;
                    
                    case RuleTypeOperatorCell.DateTime_Replace:
                        cdNew = Rule_FromFile(() => new RuleOperationCell_DateTimeReplace());
                        break;
                    
                    case RuleTypeOperatorCell.Text_Replace_Lookup:
                        cdNew = Rule_FromFile(() => new RuleOperationCell_LookupReplace());

                        var rrLookup = cdNew as RuleOperationCell_LookupReplace;
                        // A lookup rule with no items gets one empty item, so the editor has a row
                        // to edit.
                        if(rrLookup != null && rrLookup.LookupItems.Count == 0)
                        {
                            rrLookup.LookupItems.Add(new LookupItem());
                        }
                        break;
                }

                if (cdNew != null)
                {
                    // The code as passed is stored, not the mapped type, so "text_replace_lookup"
                    // stays remembered while search mode shows the text rule.
                    ViewSettings["LastRule"] = strRuleType;
                    CurrentCleanerRule = cdNew;
                }
            }
        }

        /// <summary>
        /// Reads the rule from the JSON file named after T. A missing file, or a decode giving
        /// null, falls back to createRule. A read or decode error is logged, the file is deleted
        /// and a new rule is made, so a bad file fails only once.
        /// </summary>
        private T Rule_FromFile<T>(System.Func<T> createRule) where T : CleanRule_Base
        {
            string strFile = Rule_GetPath(typeof(T));
            T code = null;

            try
            {
                if (System.IO.File.Exists(strFile))
                {
                    // The reader follows a byte order mark if the file has one, else reads UTF-8.
                    using (System.IO.TextReader tr = new System.IO.StreamReader(strFile, System.Text.Encoding.UTF8, true))
                        code = JSON.DecodeFrom<T>(tr);
                }
            }
            catch (System.Exception ex)
            {
                AppLog.Output.WriteError("Loading rule", "Panel Search", ex);
                try
                {
                    //If it was a exception, the file are some sort of damaged, so we remove it
                    System.IO.File.Delete(strFile);
                }
                catch
                {
                }
            }

            if (code == null)
                code = createRule();

            return code;
        }

        /// <summary>
        /// The file name comes from the runtime type, not T, so a rule passed as its base type
        /// still saves to its own file, matching what Rule_FromFile reads. An existing file is
        /// overwritten.
        /// </summary>
        private void Rule_ToFile<T>(T rcSave) where T : CleanRule_Base
        {
            if (rcSave == null)
                return;

            string strFile = Rule_GetPath(rcSave.GetType());


            try
            {
                //Save as basic text
                using (System.IO.TextWriter tw = new System.IO.StreamWriter(strFile, false, System.Text.Encoding.UTF8))
                {
                    JSON.EncodeTo(rcSave, tw);
                }

            }
            catch (System.Exception ex)
            {
                AppLog.Output.WriteError("Saving rule", "Panel Search", ex);
                try
                {
                    //If it was a exception, the file are some sort of damaged, so we remove it
                    System.IO.File.Delete(strFile);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Builds UserDataPath\Search\&lt;type name&gt;.json and creates the folder on each call,
        /// so reads and writes never fail for a missing folder. Example:
        /// RuleOperationCell_TextReplace gives ...\Search\RuleOperationCell_TextReplace.json.
        /// </summary>
        private string Rule_GetPath(System.Type typeRule)
        {
            string strPath = AppEnvironment.UserDataPath + "\\" + _rootStorePath;
            System.IO.Directory.CreateDirectory(strPath);
            return strPath + "\\" + typeRule.Name + ".json";
        }

        #endregion


        /// <summary>
        /// Needs a document and a processor in the context, so call it after UpdatePreview. The
        /// count is cleared to null (pending) and any running task cancelled before a new one
        /// starts.
        /// </summary>
        private void StartMatchCount()
        {
            if (DocumentPanel?.DataDocument == null)
                return;
            if (_processorContext?.CellProcessor == null)
                return;

            MatchCount = null;
            TaskMatchCount = null;

            // No wrap, so the count passes over each cell in the bounds once.
            var it = CreateIterator(false);
            if (it != null)
            {
                CountMatchesAction action = new CountMatchesAction(it, IsCellMatch);

                TaskMatchCount = DocumentPage.AnalysisManager.StartAction(action, AsyncMatchCountComplete);
            }
        }

        /// <summary>
        /// Cancels through the page's analysis manager by action type, not through the stored
        /// tracker.
        /// </summary>
        private void StopMatchCount()
        {
            DocumentPage.AnalysisManager?.CancelAction(typeof(CountMatchesAction));
        }

        /// <summary>
        /// Completion may arrive off the UI thread, so the result is posted to the dispatcher.
        /// </summary>
        private void AsyncMatchCountComplete(IAnalysisTracker<long?> tracker)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action<IAnalysisTracker<long?>>(SyncMatchCountComplete),tracker);
        }

        /// <summary>
        /// A tracker that is no longer the current one belongs to a cancelled or replaced count and
        /// is ignored. Reading Result can throw; then the error is logged and MatchCount stays
        /// null.
        /// </summary>
        private void SyncMatchCountComplete(IAnalysisTracker<long?> tracker)
        {
            if(_taskMatchCount != tracker)
                return;

            TaskMatchCount = null;
            try
            {
                MatchCount = tracker.Result;
            }
            catch(System.Exception ex)
            {
                AppLog.Output.WriteError("Calculation error", "Sync Match Count", ex);
            }
        }

        /// <summary>
        /// Search-only mode forces Document scope through the property, so the snapshot, preview
        /// and count follow.
        /// </summary>
        private void SyncReplaceMode(IEditorPanel editorPanel)
        {
            var iEditor = editorPanel as IEditorPanelReplace;
            if (iEditor != null)
                iEditor.ShowReplace = _enableReplace;

            if(!_enableReplace)
            {
                ApplyScope = EditScope.Document;
            }
        }

        /// <summary>
        /// Header only walks the column headers, body only walks the data cells, and both walks
        /// headers and cells. Neither on can't occur, as the include setters keep one on.
        /// </summary>
        private ICellIterator CreateIterator(bool wrapSearch)
        {
            if(_headerInclude && !_bodyInclude)
            {
                return DocumentPanel.CreateColumnIterator(GetSearchBounds(), wrapSearch);
            }
            else if(!_headerInclude && _bodyInclude)
            {
                return DocumentPanel.CreateCellIterator(GetSearchBounds(), wrapSearch);
            }
            return DocumentPanel.CreateCellColumnIterator(GetSearchBounds(), wrapSearch);
        }

        #region Search Highlight

        /// <summary>
        /// Rebuilds the processor from the hosted rule and redraws. The highlight is limited to the
        /// snapshot outside Document scope. In search mode the change preview is turned off
        /// whatever the stored options say.
        /// </summary>
        private void UpdatePreview()
        {
            var proc = _ruleHost?.HostedCleanerRule?.CreateProcessor() as DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared.ProcessorOperationCell_Base;
            if(proc==null)
            {
                _processorContext.CellProcessor = null;
            }
            else
            {
                _searchHighlight.Selection = _editScopeApply == EditScope.Document ? null : _selectionSnapShot;
                if (_enableReplace)
                {
                    _searchHighlight.ShowChanges = _showChanges; 
                    _searchHighlight.HighlightChanges = _highlightChanges;
                }
                else
                {
                    _searchHighlight.ShowChanges = false;
                    _searchHighlight.HighlightChanges = false;
                }
                _searchHighlight.HighlightMatches = _highlightMatches;
                _processorContext.CellProcessor = proc;
            }
            DocumentPanel?.RedrawAll();
        }

        /// <summary>
        /// A header cell is tested against its column name, any other cell against its stored text,
        /// both through the same processor context as the highlight.
        /// </summary>
        private bool IsCellMatch(ICell cell)
        {
            string text;
            if(cell.IsColumnHead)
            {
                text = DataView.Columns[cell.Column].Name;
            }
            else
            {
                text = DataView[cell.Row, cell.Column];
            }
            return _processorContext.IsMatch(cell.Column, cell.Row, text);
        }

        /// <summary>
        /// Adds or removes the shared effect on headers and cells to match the include flags;
        /// AddIfAbsent keeps repeated calls from stacking copies.
        /// </summary>
        private void CheckHighlight()
        {
            if (DocumentPanel == null)
                return;

            if (_headerInclude)
            {
                DocumentPanel.ColumnHeaderEffects.AddIfAbsent(_searchHighlight);
            }
            else
            {
                DocumentPanel.ColumnHeaderEffects.Remove<SearchHighlightEffect>();
            }
            if (_bodyInclude)
            {
                DocumentPanel.CellEffects.AddIfAbsent(_searchHighlight);
            }
            else
            {
                DocumentPanel.CellEffects.Remove<SearchHighlightEffect>();
            }
        }

        #endregion
        /// <summary>
        /// Outside Selection scope the snapshot is dropped, so GetSearchBounds falls back to the
        /// whole view.
        /// </summary>
        private void CaptureSelection()
        {
            if (DocumentPanel == null)
                return;

            //We make a snapshot so it's no always update even a new selction is create
            if(_editScopeApply == EditScope.Selection)
            {
                _selectionSnapShot = new CellSelection(DocumentPanel.Selection);
            }
            else
            {
                _selectionSnapShot = null;
            }
        }

        private void UpdateViewBounds()
        {
            var view = DataView;
            if (view == null)
            {
                _viewBounds = CellRect.Empty;
                return;
            }
            _viewBounds = new CellRect(view);
        }

        #region Settings
        /// <summary>
        /// Defaults match the field initialisers: header off, body on, no wrap, all preview options
        /// on.
        /// </summary>
        private void SettingsLoad()
        {
            _headerInclude = ViewSettings.GetValue("HeaderInclude", false);
            _bodyInclude = ViewSettings.GetValue("BodyInclude", true);
            _wrapSearch = ViewSettings.GetValue("WrapSearch", false);
            _showChanges = ViewSettings.GetValue("ShowChanges", true);
            _highlightMatches = ViewSettings.GetValue("HighlightMatches", true);
            _highlightChanges = ViewSettings.GetValue("HighlightChanges", true);
        }

        /// <summary>
        /// Writes the same keys SettingsLoad reads; the rule code is stored apart under "LastRule"
        /// by ShowRule.
        /// </summary>
        private void SettingsSave()
        {
            ViewSettings["HeaderInclude"] = _headerInclude;
            ViewSettings["BodyInclude"] = _bodyInclude;
            ViewSettings["WrapSearch"] = _wrapSearch;
            ViewSettings["ShowChanges"] = _showChanges;
            ViewSettings["HighlightMatches"] = _highlightMatches;
            ViewSettings["HighlightChanges"] = _highlightChanges;
        }

        #endregion
    }
}
