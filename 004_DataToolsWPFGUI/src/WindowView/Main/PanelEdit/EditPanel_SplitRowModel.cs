/*
 * Choosing a rule code builds a matching SplitShape on the operation. When the operation reports
 * that SplitShape change, OnOperationChange asks OperatorViewMapper for a sub-panel model, and
 * CurrentPanel saves and disposes whichever panel it replaces. The output column picker writes its
 * whole selection into Operation.ColumnsOutput, and each preview table load passes the source
 * columns to the picker and to a value-split sub-panel. Warning flags are re-raised on operation
 * changes and on picker changes. Handlers attached in the constructor are detached in
 * DisposeObject.
 */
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
    /// View model for the split-rows editor panel. It owns the output column picker and the split
    /// rule's sub-panel (the base owns the source preview and the delimiter and output file
    /// models), and keeps the operation definition in step with them.
    /// </summary>
    public class EditPanel_SplitRowModel : EditPanel_BaseModel<OperationDefinition_SplitRow>
    {

        /// <summary>
        /// Defaults to PageID.SourceTable (0) and is read and written through PageIndex and
        /// PageName.
        /// </summary>
        private PageID _pageIndex;
        private readonly ColumnSelectMultiControlModel _columnSelectOutput;

        /// <summary>
        /// It starts empty, so the constructor's assignment of "split_count" counts as a change and
        /// builds the first tool.
        /// </summary>
        private string _currentRuleCode = string.Empty;
        /// <summary>
        /// Holds the active sub-panel. When CurrentPanel replaces it, the old panel is saved and
        /// disposed there.
        /// </summary>
        private IEditSubPanel _activitySubPanel;


        public EditPanel_SplitRowModel(ZoneBase zoneParent, OperationDefinition_SplitRow operationDefinition)
            : base(zoneParent, operationDefinition)
        {

            _columnSelectOutput = new ColumnSelectMultiControlModel(declareOnly: false);
            _columnSelectOutput.SelectedTitle = "Output Columns";
            // Every add, remove or reset in the picker's selection rewrites
            // Operation.ColumnsOutput.
            _columnSelectOutput.ViewColumnsSelected.CollectionChanged += OutputColumnsSelected_CollectionChanged;

            // These are attached before the initial rule code is set, so any table load from then
            // on reaches the picker and the sub-panel.
            PreviewSource.TableLoading += _previewSource_TableLoading;
            PreviewSource.TableLoaded += _previewSource_TableLoaded;

            //Select the first tool on load
            CurrentRuleCode = "split_count";
        }



        /// <summary>
        /// Detaches every handler; the base disposes the preview.
        /// </summary>
        protected override void DisposeObject()
        {

            // Each handler attached in the constructor is removed here, so the picker and the
            // preview stop calling into this model once it is disposed.
            _columnSelectOutput.ViewColumnsSelected.CollectionChanged -= OutputColumnsSelected_CollectionChanged;

            PreviewSource.TableLoading -= _previewSource_TableLoading;
            PreviewSource.TableLoaded -= _previewSource_TableLoaded;

            base.DisposeObject();
        }

        #region Properties

        /// <summary>
        /// Integer view of the page for binding. Setting 2 goes through PageName as
        /// PageID.OutputColumns; reading returns the enum's int value.
        /// </summary>
        public int PageIndex
        {
            get => (int)_pageIndex;
            set => PageName = (PageID)value;
        }


        /// <summary>
        /// PageIndex is raised explicitly after a change, so bindings on the int property refresh
        /// as well.
        /// </summary>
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

                    RaisePropertyChanged(nameof(PageIndex));
                }
            }
        }

        public ColumnSelectMultiControlModel ColumnSelectOutput => _columnSelectOutput;


        /// <summary>
        /// The value is lowercased, so "Split_Ratio" and "split_ratio" are the same code; null
        /// stays null. Only on a change does it build the tool and send MsgShowIndex, which the
        /// split-row view, while loaded, uses to scroll its rule list to the entry whose Tag equals
        /// the code.
        /// </summary>
        public string CurrentRuleCode
        {
            get => _currentRuleCode;
            set
            {
                value = value?.ToLower();
                if (SetAndNotify(ref _currentRuleCode, value))
                {
                    ShowTool(_currentRuleCode);
                    ZoneApplication.Current.Mediator.SendOne<MsgShowIndex>(this, new MsgShowIndex(_currentRuleCode, -1));
                }
            }
        }

        /// <summary>
        /// Assigning the instance already held does nothing. Otherwise the outgoing panel gets
        /// SaveSettings and then Dispose before the new one is stored. Because ShowTool also calls
        /// SaveSettings first, an outgoing panel is saved twice during a rule switch.
        /// </summary>
        public IEditSubPanel CurrentPanel
        {
            get => _activitySubPanel;
            private set
            {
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
        /// True when there is no sub-panel or the sub-panel's CanExecute is false. For split rules,
        /// that result comes from the rule's own CanExecute.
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

        /// <summary>
        /// Reflects Operation.ColumnsOutput, which OutputColumnsSelected_CollectionChanged fills,
        /// so an empty picker selection (Count 0) shows the warning.
        /// </summary>
        public bool ShowWarningOutputColumns
        {
            get
            {
                //Qualify panel
                if (Operation.ColumnsOutput.Count == 0) { return true; }

                return false;
            }
        }

        #endregion


        private void _previewSource_TableLoading(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// With no loaded table, the picker's SourceColumns becomes null. The active sub-panel is
        /// refreshed too, so a value-split panel tracks the new columns.
        /// </summary>
        private void _previewSource_TableLoaded(object sender, EventArgs e)
        {
            _columnSelectOutput.SourceColumns = PreviewSource.SourceTable?.Columns;

            LoadPanelColumns(_activitySubPanel);
        }


        /// <summary>
        /// The full current selection is passed to Load on every change, not just the added or
        /// removed items, so ColumnsOutput follows the picker's order.
        /// </summary>
        private void OutputColumnsSelected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Operation.ColumnsOutput.Load(_columnSelectOutput.ViewColumnsSelected.Select(col => new ColumnRef(col.Column)));

            RaisePropertyChanged(nameof(ShowWarningOutputColumns));
        }

        /// <summary>
        /// This is the step that turns a new SplitShape from ShowTool into a matching sub-panel.
        /// </summary>
        protected override void OnOperationChange(OperationChangeEventArgs args)
        {
            switch (args.PropertyName)
            {
                // Only a SplitShape change rebuilds the sub-panel; other property names fall
                // through to the warning refresh below.
                case nameof(OperationDefinition_SplitRow.SplitShape):
                    ShowToolView();
                    break;

                default: break;
            }

            //when an operation change occures then we may need to turn off portions of the panel
            switch (args.Action)
            {
                case OperationChangeAction.PropertyChanging:
                case OperationChangeAction.PropertyChanged:
                case OperationChangeAction.CollectionChanged:
                    // Output column warnings are raised from their own collection handler, and the
                    // source and output table warnings by the base, so they are not refreshed here.
                    RaisePropertyChanged(nameof(ShowWarningOptions));
                    break;
            }

        }

        /// <summary>
        /// A null or empty code is ignored. An unrecognised code saves the current panel but leaves
        /// the shape and panel as they were.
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

                        // The ratio rule starts with two buckets of 80 and 20, named "One" and
                        // "Two".
                        obj.Buckets.Add(new RatioBucket() { BucketName = "One", BucketSize = 80 });
                        obj.Buckets.Add(new RatioBucket() { BucketName = "Two", BucketSize = 20 });

                        Operation.SplitShape = obj;
                        break;
                    }

                //Select column value name
                case "split_value":
                    {
                        var obj = new SplitShape_ColumnValue();

                        // The value rule starts with one blank ColumnValue entry.
                        obj.ColumnValues.Add(new ColumnValue());

                        Operation.SplitShape = obj;
                        break;
                    }
            }

        }

        /// <summary>
        /// It does nothing while SplitShape is null. If the mapper returns null, the previous panel
        /// stays.
        /// </summary>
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

        /// <summary>
        /// Only SubSplitRow_ValueModel receives the source columns; other panel types and null
        /// match no case and are left alone.
        /// </summary>
        private void LoadPanelColumns(IEditSubPanel subPanel)
        {
            switch (subPanel)
            {
                case SubSplitRow_ValueModel obj:
                    obj.SourceColumns = PreviewSource.SourceTable?.Columns;
                    break;
            }
        }

        /// <summary>
        /// These values are the integers exposed through PageIndex.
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
