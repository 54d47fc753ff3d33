using DataApp.Shared.WPFGUI.Shared;
using DataTools.Engine.Macro;
using DataTools.Engine.Operation.Definition;
using DataTools.Engine.Operation.Definition.RowSplit;
using DataTools.Engine.Operation.Definition.RowSplit.Model;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.Engine.Operation.Events;
using DataTools.WPFGUI.Model;
using DataTools.WPFGUI.ViewControl.ColumnSelectMulti;
using DataTools.WPFGUI.ViewControl.PreviewSource;
using DataTools.WPFGUI.ViewControl.TextFileInput;
using DataTools.WPFGUI.ViewControl.TextFileOutput;
using DataTools.WPFGUI.WindowView.Main.Interface;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Mapper;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Shared;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStore.Storage;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Threading;


namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{

    /// <summary>
    /// View model for the split-rows editor panel. It owns the source preview, the delimiter and
    /// output file models and the output column picker, and keeps the operation definition in step
    /// with them.
    /// </summary>
    public class EditPanel_SplitRowModel : EditPanel_BaseModel<OperationDefinition_SplitRow>
    {

        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
        private PageID _pageIndex;
        private DataPreviewDualModel _previewSource;
        private readonly TextFileSourceModel _fileSourceSourceModel;
        private readonly TextFileOutputModel _fileOutputModel;
        private readonly ColumnSelectMultiControlModel _columnSelectOutput;

        private string _currentRuleCode = string.Empty;
        private IEditSubPanel _activitySubPanel;
        private RelayCommand _relayCmdBrowseFile;
        /// <summary>
        /// Set when the source file or its delimiters change and cleared only once a preview load
        /// has actually started, so a failed attempt is retried on the next timer tick.
        /// </summary>
        private readonly DebounceFlag _flagLoadSource = new DebounceFlag(100, true); 


        public EditPanel_SplitRowModel(ZoneBase zoneParent, OperationDefinition_SplitRow operationDefinition)
            : base(zoneParent, operationDefinition)
        {

            // The source and output file models are bound to the operation's own delimiter
            // objects, so edits made through them land directly on the operation.
            _fileSourceSourceModel = new TextFileSourceModel(Operation.DelimitersSourceSource);
            _fileOutputModel = new TextFileOutputModel(Operation.DelimetersOutput);

            _columnSelectOutput = new ColumnSelectMultiControlModel(declareOnly: false);
            _columnSelectOutput.SelectedTitle = "Output Columns";
            // Every change to the selected output columns is copied into the operation's output
            // column list.
            _columnSelectOutput.ViewColumnsSelected.CollectionChanged += OutputColumnsSelected_CollectionChanged;

            _previewSource = new DataPreviewDualModel();
            _previewSource.TableLoading += _previewSource_TableLoading;
            _previewSource.TableLoaded += _previewSource_TableLoaded;

            //Timer will poll for changes to source file conditions
            _timerUpdate.Tick += _timerUpdate_Tick;
            // Polls every 50 ms. The timer switches itself off once no source load is pending and
            // is switched back on when a change is marked.
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(50);
            _timerUpdate.IsEnabled = true;

            //Select the first tool on load
            CurrentRuleCode = "split_count";
        }



        /// <summary>
        /// Stops the timer and detaches every handler before disposing the preview, so no tick or
        /// load event reaches a disposed preview.
        /// </summary>
        protected override void DisposeObject()
        {

            _timerUpdate.IsEnabled = false;
            _timerUpdate.Tick -= _timerUpdate_Tick;

            _columnSelectOutput.ViewColumnsSelected.CollectionChanged -= OutputColumnsSelected_CollectionChanged;

            _previewSource.TableLoading -= _previewSource_TableLoading;
            _previewSource.TableLoaded -= _previewSource_TableLoaded;
            _previewSource?.Dispose();
            _previewSource = null;

            base.DisposeObject();
        }

        #region Properties

        /// <summary>
        /// Integer form of the page for view binding. Values outside 0 to 3 are cast without a
        /// check.
        /// </summary>
        public int PageIndex
        {
            get => (int)_pageIndex;
            set => PageName = (PageID)value;
        }


        private PageID PageName
        {
            get => _pageIndex;
            set
            {
                if (SetAndNotify(ref _pageIndex, value))
                {
                    var evt = _pageIndex;
                    switch (evt)
                    {
                        case PageID.SourceTable:
                            break;
                        case PageID.Options:
                            break;
                        case PageID.OutputColumns:
                            break;
                        case PageID.OutputTable:
                            break;
                    }

                    // PageIndex is notified as well because the view binds to it and not to
                    // PageName.
                    RaisePropertyChanged(nameof(PageIndex));
                }
            }
        }

        public DataPreviewDualModel PreviewSource => _previewSource;

        public TextFileSourceModel FileSourceSource => _fileSourceSourceModel;
       
        public TextFileOutputModel FileOutput => _fileOutputModel;

        public ColumnSelectMultiControlModel ColumnSelectOutput => _columnSelectOutput;


        public string CurrentRuleCode
        {
            get => _currentRuleCode;
            set
            {
                // Lower-casing makes "Split_Count" and "split_count" the same code, so only a real
                // change switches the tool. A null value stays null and ShowTool ignores it.
                value = value?.ToLower();
                if (SetAndNotify(ref _currentRuleCode, value))
                {
                    ShowTool(_currentRuleCode);
                    ZoneApplication.Current.Mediator.SendOne<MsgShowIndex>(this, new MsgShowIndex(_currentRuleCode, -1));
                }
            }
        }

        public IEditSubPanel CurrentPanel
        {
            get => _activitySubPanel;
            private set
            {
                // The old panel saves its settings before it is disposed, so its edits are not
                // lost when the panel is replaced.
                if (Equals(_activitySubPanel, value) == false)
                {
                    //Dispose of the old panel.
                    if (_activitySubPanel != null)
                    {
                        _activitySubPanel.SaveSettings();
                        _activitySubPanel.Dispose();
                        _activitySubPanel = null;
                    }

                    _activitySubPanel = value;

                    if (_activitySubPanel != null)
                    {
                    }

                    RaisePropertyChanged(nameof(CurrentPanel));
                }
            }
        }



        /// <summary>
        /// True when the source name is empty or names a file that does not exist.
        /// </summary>
        public bool ShowWarningSourceTable
        {
            get
            {
                //Qualify source table
                if (string.IsNullOrEmpty(Operation.FileNameSource)) { return true; }
                if (File.Exists(Operation.FileNameSource) == false) { return true; }

                return false;
            }
        }

        /// <summary>
        /// True until a sub-panel exists and its rule reports that it can execute.
        /// </summary>
        public bool ShowWarningOptions
        {
            get
            {
                if (_activitySubPanel == null) { return true; }

                //Qualify panel
                if (_activitySubPanel.CanExecute() == false) { return true; }

                return false;
            }
        }

        public bool ShowWarningOutputColumns
        {
            get
            {
                //Qualify panel
                if (Operation.ColumnsOutput.Count == 0) { return true; }

                return false;
            }
        }

        /// <summary>
        /// True when no output name is set or it equals the source name, ignoring case, so the
        /// output cannot overwrite the file being read.
        /// </summary>
        public bool ShowWarningOutputTable
        {
            get
            {
                if (string.IsNullOrEmpty(Operation.FileNameOutput)) { return true; }

                if (string.Equals(Operation.FileNameSource, Operation.FileNameOutput, StringComparison.CurrentCultureIgnoreCase) == true) { return true; }

                return false;
            }
        }


        #endregion


        public RelayCommand CommandBrowseFile => _relayCmdBrowseFile ?? (_relayCmdBrowseFile = new RelayCommand(ActionBrowseFile, ActionCanBrowseFile));


        private void ActionBrowseFile(object objParams)
        {
            // The command parameter picks the dialog: "left" opens the source file and "out" saves
            // the output file.
            var param = objParams.GetParameter(string.Empty);

            switch (param)
            {
                case "left":
                    {
                        var request = new MsgShowOpenFile()
                        {
                            Title = "Source Source File",
                            Filter = "Tabular Text Files (*.csv, *.psv, *.tsv, *.tab, *.txt)|*.csv;*.psv;*.tsv;*.tab;*.txt|All Files (*.*)|*.*",
                            FileName = Operation.FileNameSource,
                        };

                        // The path is only stored when the dialog was handled and the user
                        // confirmed it. The new path then reaches OnOperationChange through the
                        // operation.
                        if (ZoneApplication.Current.Mediator.SendOne(this, request))
                        {
                            if (request.Proceed)
                            {
                                Operation.FileNameSource = request.FileName;
                            }
                        }

                        break;
                    }

                case "out":
                    {
                        var request = new MsgShowSaveFile()
                        {
                            Title = "Output File",
                            Filter = "Tabular Text Files (*.csv, *.psv, *.tsv, *.tab, *.txt)|*.csv;*.psv;*.tsv;*.tab;*.txt|All Files (*.*)|*.*",
                            FileName = Operation.FileNameOutput,
                        };

                        if (ZoneApplication.Current.Mediator.SendOne(this, request))
                        {
                            if (request.Proceed)
                            {
                                Operation.FileNameOutput = request.FileName;
                            }
                        }

                        break;
                    }

                default: break;
            }
        }

        private bool ActionCanBrowseFile(object objParams)
        {
            var parameter = objParams.GetParameter(string.Empty);

            switch (parameter)
            {
                case "left":
                case "right":
                case "out":
                    return true;

                default:
                    return false;
            }

        }

        /// <summary>
        /// A load that cannot start yet, for example because the file is missing, keeps the change
        /// pending, so the timer keeps retrying until it starts.
        /// </summary>
        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            //loop on changed conditions until the sources are loaded.
            if (_flagLoadSource.PeekChange() == true)
            {
                //attempt to start the change test
                if (StartLoadColumnsSource() == true)
                {
                    //if successful then complete
                    _flagLoadSource.CompleteChange();
                }
            }

            //no change pending
            if (_flagLoadSource.ChangePending == false)
            {
                _timerUpdate.IsEnabled = false;
            }
        }
        
        private void _previewSource_TableLoading(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// After each preview load the output picker and the value sub-panel are given the new
        /// columns. Both get null if no table was loaded.
        /// </summary>
        private void _previewSource_TableLoaded(object sender, EventArgs e)
        {
            _columnSelectOutput.SourceColumns = _previewSource.SourceTable?.Columns;

            LoadPanelColumns(_activitySubPanel);
        }


        private void OutputColumnsSelected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The whole list is rebuilt from the selection on every change rather than applying
            // the single change.
            Operation.ColumnsOutput.Load(_columnSelectOutput.ViewColumnsSelected.Select(col => new ColumnRef(col.Column)));

            RaisePropertyChanged(nameof(ShowWarningOutputColumns));
        }

        protected override void OnOperationChange(OperationChangeEventArgs args)
        {
            var qualify = false;

            switch (args.PropertyName)
            {
                case nameof(DataTools.Engine.Operation.Definition.OperationDefinition_SplitRow.FileNameSource):
                    qualify = true;
                    break;

                case nameof(TextFileDelimeters.ProfilesEnabled):
                case nameof(TextFileDelimeters.AutoDetectEnabled):
                case nameof(TextFileDelimeters.AutoDetectUseProfileOpenClose):
                case nameof(TextFileDelimeters.AutoDetectUseProfileEscape):
                case nameof(TextFileDelimeters.LinesToSkip):
                case nameof(TextFileDelimeters.MaxCellSize):
                case nameof(TextFileDelimeters.FirstRowIsHeader):
                case nameof(TextFileDelimeters.EncodingSpecific):
                case nameof(TextFileDelimeters.Encoding):
                case nameof(TextFileDelimeters.FieldOpen):
                case nameof(TextFileDelimeters.FieldClose):
                case nameof(TextFileDelimeters.FieldSeparate):
                    // Delimiter changes only count when they come from the source delimiters. The
                    // same property names on the output delimiters must not reload the preview.
                    if (args.Item != Operation.DelimitersSourceSource) { break; }

                    qualify = true;
                    break;

                // A new split shape rebuilds the sub-panel that edits it.
                case nameof(OperationDefinition_SplitRow.SplitShape):
                    ShowToolView();
                    break;

                default: break;
            }

            //when the source file or delimeters are changed upate the source preview
            if (qualify == true)
            {
                _flagLoadSource.MarkChange();
                _timerUpdate.IsEnabled = true;
            }


            //when an operation change occures then we may need to turn off portions of the panel
            switch (args.Action)
            {
                case OperationChangeAction.PropertyChanging:
                case OperationChangeAction.PropertyChanged:
                case OperationChangeAction.CollectionChanged:
                    // Output column warnings are raised from their own collection handler, so they
                    // are not refreshed here.
                    RaisePropertyChanged(nameof(ShowWarningSourceTable));
                    RaisePropertyChanged(nameof(ShowWarningOptions));
                    RaisePropertyChanged(nameof(ShowWarningOutputTable));
                    break;
            }

        }

        /// <summary>
        /// Returns true only if a load actually began. The caller keeps the change pending
        /// otherwise.
        /// </summary>
        private bool StartLoadColumnsSource()
        {
            //Don't load anything if we don't have a file
            if (File.Exists(Operation.FileNameSource) == false) { return false; }

            var dirPath = Path.GetDirectoryName(Operation.FileNameSource);

            var filePath = Path.GetFileName(Operation.FileNameSource);

            //refresh the local source
            _previewSource.Source = null;
            _previewSource.Source = DelimeterHelper.CreateSourceDescriptor(FileSourceSource.Delimeters, dirPath, filePath, _ResolveProfile);

            return _previewSource.IsLoadingData;
        }

        /// <summary>
        /// Replaces the operation's split shape with a new default one for the chosen code. The
        /// current panel saves first, then the shape change rebuilds the panel through
        /// OnOperationChange. Unknown codes change nothing.
        /// </summary>
        private void ShowTool(string strPanelType)
        {
            if (string.IsNullOrEmpty(strPanelType)) { return; }

            CurrentPanel?.SaveSettings();

            switch (strPanelType.ToLower())
            {
                //Select nth 
                case "split_count":
                    Operation.SplitShape = new SplitShape_RowCount();
                    break;

                //Select nth ratio
                case "split_ratio":
                    {
                        var obj = new SplitShape_RowRatio();

                        // Default ratio split of 80 to 20 across two buckets.
                        obj.Buckets.Add(new RatioBucket() { BucketName = "One", BucketSize = 80 });
                        obj.Buckets.Add(new RatioBucket() { BucketName = "Two", BucketSize = 20 });

                        Operation.SplitShape = obj;
                        break;
                    }

                //Select column value name
                case "split_value":
                    {
                        var obj = new SplitShape_ColumnValue();

                        // Starts with one empty value entry.
                        obj.ColumnValues.Add(new ColumnValue());

                        Operation.SplitShape = obj;
                        break;
                    }
            }

        }

        private void ShowToolView()
        {

            if (Operation.SplitShape == null) return;

            SubPanel_BaseModel uiTool = null;

            uiTool = OperatorViewMapper.CreateSplitOptionViewModel(this.Zone, this, Operation.SplitShape);

            if (uiTool != null)
            {
                //Attempt to lock the table structure for column selection
                LoadPanelColumns(uiTool);

                CurrentPanel = uiTool;
            }
        }

        private void LoadPanelColumns(IEditSubPanel subPanel)
        {
            switch (subPanel)
            {
                case SubSplitRow_ValueModel obj:
                    obj.SourceColumns = _previewSource.SourceTable?.Columns;
                    break;
            }
        }

        /// <summary>
        /// Values match the tab order used by PageIndex.
        /// </summary>
        private enum PageID : int
        {
            SourceTable = 0,
            Options = 1,
            OutputColumns = 2,
            OutputTable = 3,
        }
    }
}
