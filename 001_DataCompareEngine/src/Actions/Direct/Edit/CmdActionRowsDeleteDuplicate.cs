using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    /// <summary>
    /// Deletes rows that are substantially identical to more than one other row in the document.
    /// </summary>
    /// <seealso cref="DataCompare.Engine.Actions.Shared.CmdActionAsyncBase" />
    public class CmdActionRowsDeleteDuplicate : CmdActionAsyncBase
    {
        /// <summary>
        /// Filled by ExecuteAsync and consumed by Execute, so one instance holds the result of one
        /// scan.
        /// </summary>
        private readonly List<Row> _listRowsDelete = [];
        private readonly CultureInfo _ciCalcRegion = CultureInfo.CurrentCulture;

        /// <summary>
        /// Initialises a new instance of the <see cref="CmdActionRowsDeleteDuplicate"/> class.
        /// </summary>
        /// <inheritdoc/>
        public CmdActionRowsDeleteDuplicate()
        {
            ApplyScope = EditScope.Document;
            KeepRow = RowPreservation.First;
            MatchCase = false;
            IgnoreSymbols = false;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        /// <value>The scope.</value>
        public EditScope ApplyScope { get; set; }
        /// <summary>
        /// Gets or sets the keep row.
        /// </summary>
        /// <value>The keep row.</value>
        public RowPreservation KeepRow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [match case].
        /// </summary>
        /// <value><c>true</c> if [match metadata case]; otherwise, <c>false</c>.</value>
        public bool MatchCase { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [ignore symbols].
        /// </summary>
        /// <value><c>true</c> if [ignore metadata symbols]; otherwise, <c>false</c>.</value>
        public bool IgnoreSymbols { get; set; }
        #endregion Properties

        /// <summary>
        /// Scans the rows and collects the duplicates to delete.
        /// </summary>
        /// <inheritdoc/>
        public override void ExecuteAsync(ActionContext context, object? objParam, IMonitor monitor)
        {
            if (!ActionHelper.CheckContextViewAsync(context))
            {
                return;
            }
            var dv = context.ResolveSide().Presenter.DocumentView.DataView;

            // Used in creating the key comparer
            var columns = objParam.GetParameter<Column[]>(null);

            // If column names are specified then these will be used to create the comparison key
            // otherwise the whole row will be used.
            if (columns == null || columns.Length == 0)
            {
                // With no columns given, every column forms the comparison key.
                columns = dv.Columns.ToArray(); // Copy so objParam is null safe
            }

            // The key comparer applies case and symbol settings, with culture taken when the
            // command was constructed.
            var ra = new RowAccessor(columns, MatchCase, IgnoreSymbols, _ciCalcRegion);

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
            monitor.Initialise("Delete Duplicate Rows", last - first + 1);
            // The task size counts rows in scope; for rows 10 to 19 it is 10.
            monitor.SetMessageTemplate("Scanning row <%TaskPosition%> of <%TaskSize%>");

            // Start the processing
            int count = 0;
            switch (KeepRow)
            {
                case RowPreservation.First:
                    {
                        var hashRow = new HashSet<RowCompRef>();
                        for (var rn = first; rn <= last && monitor.Running; rn++)
                        {
                            var rw = dv.Rows[rn];
                            var key = new RowCompRef(ra, rw);
                            // A failed add means an equal key was already seen, so this later row
                            // is a duplicate.
                            if (!hashRow.Add(key))
                            {
                                _listRowsDelete.Add(rw);
                            }
                            monitor.UpdateProgress(++count);
                        }
                        break;
                    }
                case RowPreservation.Last:
                    {
                        var hashRow = new HashSet<RowCompRef>();
                        // Scanning backwards keeps the last occurrence and marks earlier equal
                        // rows for deletion.
                        for (var rn = last; rn >= first && monitor.Running; rn--)
                        {
                            var rw = dv.Rows[rn];
                            var key = new RowCompRef(ra, rw);
                            if (!hashRow.Add(key))
                            {
                                _listRowsDelete.Add(rw);
                            }
                            monitor.UpdateProgress(++count);
                        }
                        break;
                    }
                case RowPreservation.None:
                    {
                        var dictKeyRow = new Dictionary<RowCompRef, Row?>();
                        for (var rn = first; rn <= last && monitor.Running; rn++)
                        {
                            var rw = dv.Rows[rn];
                            var key = new RowCompRef(ra, rw);
                            if (dictKeyRow.TryGetValue(key, out var row))
                            {
                                // None deletes every member of a duplicate group: the first member
                                // is queued once, then the entry is set to null so it is not
                                // queued again.
                                if (row != null) _listRowsDelete.Add(row);

                                _listRowsDelete.Add(rw);
                                dictKeyRow[key] = null;
                            }
                            else
                            {
                                dictKeyRow.Add(key, rw);
                            }
                            monitor.UpdateProgress(++count);
                        }
                        break;
                    }
            }
            // A cancelled scan leaves a partial list, so it is cleared and Execute deletes
            // nothing.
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
            // All collected rows are removed in one block inside a single capture, giving one undo
            // step.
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
                // Without named columns the whole row is the key, so the view needs columns as
                // well as rows.
                return dv.Columns.Count > 0 && dv.Rows.Count > 0;
            }
            return dv.Rows.Count > 0;
        }
    }
}
