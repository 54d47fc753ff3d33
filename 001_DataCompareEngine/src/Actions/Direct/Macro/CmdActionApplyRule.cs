/*
 * Applies a cell-processing rule to the active side's data view as background work, then turns the
 * recorded edits into a grid-change result. ExecuteAsync uses either the selection bounds or the
 * whole view and opens a capture. It can pass the column names and then each body cell through
 * ProcessorContextRule, writes back only values that changed, and keeps the capture and a change
 * count in fields. Execute runs afterwards on the same instance and builds the result message and
 * the ActionCaptureGridChange from those fields. The supplied monitor reports progress, and
 * stopping it ends the body loop early.
 */
using DataApp.Shared.Engine.DataClean.Processors.Operation;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.WPFGUI.EditorDataCleaner;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Macro
{
    public class CmdActionApplyRule : CmdActionAsyncInlineBase
    {
        /// <summary>
        /// Set at the end of ExecuteAsync and read by Execute. It stays null when ExecuteAsync
        /// returns early, and Execute then reports that no cells changed.
        /// </summary>
        private IEditCapture _editCapture;
        /// <summary>
        /// Counts renamed headers plus changed body cells; values the processor returns unchanged
        /// are not counted.
        /// </summary>
        private int _changeCount = 0;

        public CmdActionApplyRule()
        {
            // By default the rule runs over the whole view and changes body cells only, leaving
            // headers alone.
            this.ApplyScope = EditScope.Document;
            this.IndlcudeHeader = false;
            this.IndlcudeBody = true;
        }
        public EditScope ApplyScope { get; set; }
        public bool IndlcudeHeader { get; set; }
        public bool IndlcudeBody { get; set; }

        public override void ExecuteAsync(ActionContext context, object objParam, IMonitor monitor)
        {
            if (!context.CheckContextViewAsync()) return;
            // With both headers and body turned off there is no work, so no capture is opened and
            // _editCapture stays as it was.
            if (!this.IndlcudeHeader && !this.IndlcudeBody) return;

            View dataOut;
            // The rule arrives as the parameter; a missing or mistyped one gives null, which is
            // still set as the processor's CellProcessor.
            ProcessorOperationCell_Base cellProcessor = objParam.GetParameter<ProcessorOperationCell_Base>(null);


            // Counts the body cells visited and feeds the monitor's progress.
            int done = 0;
            switch (ApplyScope)
            {
                // This branch differs from the Document branch only in its bounds, which are the
                // presenter's current selection here and the whole view there.
                case EditScope.Selection:
                    dataOut = context.ResolveSide().Presenter.DocumentView.DataView;
                    CellIteratorSource cellSource = new CellIteratorSource(dataOut, context.ResolveSide().Presenter.Selection.Bounds);
                    // The capture is opened before any change, so both header renames and cell
                    // writes are in the object EndCapture returns after the switch.
                    dataOut.Source.BeginCapture();

                    ProcessorContextRule dataProcessor;
                    dataProcessor = new ProcessorContextRule(dataOut);
                    dataProcessor.CellProcessor = cellProcessor;

                    // The progress size is the number of cells in the bounds; header renames do
                    // not move the progress.
                    monitor.Initialise("Updating Document", cellSource.Bounds.Size);
                    monitor.SetMessageTemplate("Updating cell <%TaskPosition%> of <%TaskSize%>");

                    if (this.IndlcudeHeader)
                    {
                        try
                        {
                            dataOut.Source.Columns.BeginEdit();
                            // Header values go through the same processor with a null row and row
                            // index -1, so the rule receives the column name in place of a cell
                            // value.
                            foreach (Column curCol in cellSource.Columns())
                            {
                                string curValue = curCol.Name;
                                string newValue = dataProcessor.ProcessValue(curCol, null, -1, curValue);
                                if (curValue.NullEquals(newValue) == false)
                                {
                                    curCol.Name = newValue;
                                    this._changeCount++;
                                }
                            }
                        }
                        finally
                        {
                            // EndEdit runs in finally, so the column edit opened by BeginEdit is
                            // closed even if the processor throws.
                            dataOut.Source.Columns.EndEdit();
                        }
                    }
                    if (this.IndlcudeBody)
                    {
                        Cell curPos;
                        string curValue;
                        string newValue;
                        IColumnEx curCol;
                        ITextRow curRow;
                        cellSource.MoveFirst();
                        // The loop stops as soon as the monitor is no longer running; cells
                        // already written stay changed and remain in the capture.
                        while (cellSource.IsValid() && monitor.Running)
                        {
                            curPos = cellSource.Position;
                            curCol = dataOut.Columns[curPos.Column];
                            curRow = dataOut.Rows[curPos.Row];

                            curValue = dataOut[curRow, curCol];
                            newValue = dataProcessor.ProcessValue(curCol, curRow, curPos.Row, curValue);
                            // Values that compare equal under NullEquals are neither written back
                            // nor counted.
                            if (curValue.NullEquals(newValue) == false)
                            {
                                dataOut[curRow, curCol] = newValue;
                                this._changeCount++;
                            }

                            cellSource.MoveNext();
                            done++;
                            monitor.UpdateProgress(done + 1);
                        }

                    }
                    break;
                // Any scope other than Selection falls through to the whole-view processing here.
                case EditScope.Document:
                default:
                    dataOut = context.ResolveSide().Presenter.DocumentView.DataView;
                    // A CellRect built from the view covers every cell of the view, so every row
                    // and column is processed.
                    cellSource = new CellIteratorSource(dataOut, new CellRect(dataOut));

                    dataOut.Source.BeginCapture();

                    dataProcessor = new ProcessorContextRule(dataOut);
                    dataProcessor.CellProcessor = cellProcessor;

                    monitor.Initialise("Updating Document", cellSource.Bounds.Size);
                    monitor.SetMessageTemplate("Updating cell <%TaskPosition%> of <%TaskSize%>");

                    if (this.IndlcudeHeader)
                    {
                        try
                        {
                            dataOut.Source.Columns.BeginEdit();
                            foreach (Column curCol in cellSource.Columns())
                            {
                                string curValue = curCol.Name;
                                string newValue = dataProcessor.ProcessValue(curCol, null, -1, curValue);
                                if (curValue.NullEquals(newValue) == false)
                                {
                                    curCol.Name = newValue;
                                    this._changeCount++;
                                }
                            }
                        }
                        finally
                        {
                            dataOut.Source.Columns.EndEdit();
                        }
                    }
                    if (this.IndlcudeBody)
                    {
                        Cell curPos;
                        string curValue;
                        string newValue;
                        IColumnEx curCol;
                        ITextRow curRow;

                        cellSource.MoveFirst();
                        while (cellSource.IsValid() && monitor.Running)
                        {
                            curPos = cellSource.Position;
                            curCol = dataOut.Columns[curPos.Column];
                            curRow = dataOut.Rows[curPos.Row];

                            curValue = dataOut[curRow, curCol];
                            newValue = dataProcessor.ProcessValue(curCol, curRow, curPos.Row, curValue);
                            if (curValue.NullEquals(newValue) == false)
                            {
                                dataOut[curRow, curCol] = newValue;
                                this._changeCount++;
                            }

                            cellSource.MoveNext();
                            done++;
                            monitor.UpdateProgress(done + 1);
                        }

                    }

                    break;
            }

            // The capture is closed after either branch; if the monitor stopped early, it holds
            // only the edits made up to that point.
            this._editCapture = dataOut.Source.EndCapture();
        }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            // A null capture means ExecuteAsync never got as far as opening one, for example
            // because the view check failed.
            if (this._editCapture != null)
            {
                CellSelection cellSelection = context.ResolveSide().Presenter.Selection;
                // Header renames and cell edits are added together; for example, 3 renamed headers
                // and 12 changed cells give "15 cell(s) changed".
                ResultMessage = $"{this._changeCount} cell(s) changed";
                ResultLevel = MessageLevel.Success;
                // The capture is paired with the selection current when Execute runs, which need
                // not be the bounds ExecuteAsync processed.
                return new ActionCaptureGridChange(this, context, cellSelection, this._editCapture);
            }

            ResultMessage = "No cells changed";
            return null;
        }

        public static bool CanExecute(ActionContext context, object objParam)
        {
            if (!context.CanEditAll())
            {
                return false;
            }
            if (context.HasCompareDocument())
            {
                return false;
            }

            View viewData = context.ResolveSide().Presenter.DocumentView.DataView;

            // The view needs at least one column and one row before the rule is offered.
            if (viewData.Columns.Count <= 0 || viewData.Rows.Count <= 0)
            {
                return false;
            }

            return true;
        }
    }
}
