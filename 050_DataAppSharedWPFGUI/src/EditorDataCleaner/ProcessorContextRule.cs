using System;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataApp.Shared.WPFGUI.EditorDataCleaner
{
    /// <summary>
    /// Runs one cell processor over the cells of a view; the context index is the row being
    /// processed, -1 for a column name.
    /// </summary>
    public class ProcessorContextRule : ProcessorContextDirect
    {
        private readonly Func<View> _view;

        public ProcessorContextRule(View view)
            : this(() => view)
        {
        }

        /// <summary>
        /// Reads the view at each use, for a search that goes on while its document is reloaded or
        /// replaced.
        /// </summary>
        public ProcessorContextRule(Func<View> view)
        {
            _view = view;
        }

        public View View => _view();

        public ProcessorOperationCell_Base CellProcessor { get; set; }

        /// <summary>
        /// The processed value; the value unchanged when there is no processor.
        /// </summary>
        public string ProcessValue(IColumnEx column, ITextRow row, int rowIndex, string value)
        {
            if (CellProcessor == null)
                return value;

            MoveTo(rowIndex);
            return CellProcessor.ProcessValue(this, column, row, value);
        }

        /// <summary>
        /// True when the processor finds what it works on in a cell of the view, or a column name
        /// when row is -1.
        /// </summary>
        public bool IsMatch(int column, int row, string text)
        {
            var view = View;
            if (CellProcessor == null || view == null || column < 0 || column >= view.Columns.Count)
                return false;

            bool? match = CellProcessor.IsMatch(text);
            if (match.HasValue)
                return match.Value;

            var rowValue = row >= 0 && row < view.Rows.Count ? view.Rows[row] : null;
            return !string.Equals(ProcessValue(view.Columns[column], rowValue, row, text), text);
        }
    }
}
