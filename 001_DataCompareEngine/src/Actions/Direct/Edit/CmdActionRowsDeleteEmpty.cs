using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    /// <summary>
    /// Deletes empty rows in the document or selection.
    /// </summary>
    /// <seealso cref="DataCompare.Engine.Actions.Shared.CmdActionAsyncBase" />
    public class CmdActionRowsDeleteEmpty : CmdActionAsyncBase
    {
        private readonly List<Row> _listRowsDelete = [];
        private readonly CultureInfo _ciCalcRegion = CultureInfo.CurrentCulture;

        /// <summary>
        /// Initialises a new instance of the <see cref="CmdActionRowsDeleteEmpty"/> class.
        /// </summary>
        /// <inheritdoc/>
        public CmdActionRowsDeleteEmpty()
        {
            ApplyScope = EditScope.Document;
            IgnoreSymbols = false;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        /// <value>The scope.</value>
        public EditScope ApplyScope { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [ignore symbols].
        /// </summary>
        /// <value><c>true</c> if [ignore metadata symbols]; otherwise, <c>false</c>.</value>
        public bool IgnoreSymbols { get; set; }
        #endregion Properties

        /// <summary>
        /// Scans the rows and collects the empty ones to delete.
        /// </summary>
        /// <inheritdoc/>
        public override void ExecuteAsync(ActionContext context, object? objParam, IMonitor monitor)
        {
            if (!ActionHelper.CheckContextViewAsync(context))
            {
                return;
            }
            var dv = context.ResolveSide().Presenter.DocumentView.DataView;

            var columns = objParam.GetParameter<Column[]>(null);
            // If column names are specified then these will be checked for content
            // otherwise the whole row will be used.
            if (columns == null || columns.Length == 0)
            {
                // With no columns given, a row is empty only if every column is empty.
                columns = dv.Columns.ToArray(); // Copy so objParam is null safe
            }

            // Case does not affect emptiness, so matching case is always off here.
            var ra = new RowAccessor(columns, false, IgnoreSymbols, _ciCalcRegion);

            int first, last;
            if (ApplyScope == EditScope.Selection)
            {
                // Limit the search.
                first = context.ResolveSide().Presenter.Selection.Bounds.TopRow;
                last = context.ResolveSide().Presenter.Selection.Bounds.BottomRow;
            }
            else
            {
                first = 0;
                last = dv.Rows.Count - 1;
            }

            // Start the monitoring tool
            monitor.Initialise("Delete Empty Rows", last - first + 1);
            monitor.SetMessageTemplate("Scanning row <%TaskPosition%> of <%TaskSize%>");

            // Start the processing
            int count = 0;
            // first advances as the scan cursor; cancellation stops the loop between rows.
            while (first <= last && monitor.Running)
            {
                var rw = dv.Rows[first];
                if (ra.IsRowEmpty(rw))
                {
                    _listRowsDelete.Add(rw);
                }
                first++;
                monitor.UpdateProgress(++count);
            }
            // A partial list after cancellation is discarded, so no rows are removed.
            if (!monitor.Running)
            {
                // Cancelled.
                _listRowsDelete.Clear();
            }
        }

        /// <summary>
        /// Executes the specified context.
        /// </summary>
        /// <param name="context">The execution context.</param>
        /// <param name="objParam">The object parameter.</param>
        /// <returns>The <see cref="ActionCapture"/> containing details of the action to support undo/redo</returns>
        /// <inheritdoc/>
        public override ActionCapture? Execute(ActionContext context, object? objParam)
        {
            if (_listRowsDelete.Count == 0) { ResultMessage = "No rows deleted"; return null; }

            var dv = context.ResolveSide().Presenter.DocumentView.DataView;
            var cs = context.ResolveSide().Presenter.Selection;

            dv.Source.BeginCapture();
            // The rows are removed together inside one capture, so a single undo restores them
            // all.
            dv.Rows.RemoveBlock(_listRowsDelete);
            ResultMessage = $"{_listRowsDelete.Count} rows deleted";
            ResultLevel = Shared.Constant.MessageLevel.Success;
            return new ActionCaptureGridChange(this, context, cs, dv.Source.EndCapture());
        }

        /// <summary>
        /// Determines whether this instance can execute the specified action context.
        /// </summary>
        /// <param name="context">Action context.</param>
        /// <param name="objParam">The column object parameter.</param>
        /// <returns>Result of the check.</returns>
        public static bool CanExecute(ActionContext context, object? objParam)
        {
            // If no columns specified then whole row is used.
            if (!ActionHelper.CanEditAll(context)) return false;
            if (ActionHelper.HasCompareDocument(context))
            {
                return false;
            }

            // Check there is at least one row.
            // Columns can also be non existent
            var dv = context.ResolveSide().Presenter.DocumentView.DataView;

            var columns = objParam.GetParameter<Column[]>(null);
            if (columns == null || columns.Length == 0)
            {
                // Without named columns every column is checked, so the view needs columns as well
                // as rows.
                return dv.Columns.Count > 0 && dv.Rows.Count > 0;
            }
            return dv.Rows.Count > 0;
        }
    }
}
