/*
 * Decorates grid cells and column headers for a search and replace preview. Each presenter passed
 * to Apply is first filtered by the optional selection, then tested against the processor
 * context's match rule. Matches get a background colour, and when ShowChanges is on, the value
 * ProcessValue would produce is shown in place of the text. The four settable options are read on
 * every Apply call.
 */
using System.Windows.Media;
using DataApp.Shared.WPFGUI.EditorDataCleaner;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect.Effects
{
    /// <summary>
    /// Marks the cells and column names the search finds, and shows in italics what a replace
    /// would make of them. Only the selection is marked when one is set.
    /// </summary>
    public class SearchHighlightEffect : ICellPresentEffect
    {
        /// <summary>
        /// Alpha 0x60 (96 of 255) keeps the match background partly transparent.
        /// </summary>
        private static readonly Color MatchColor = Color.FromArgb(0x60, 0xFF, 0xD7, 0x00);
        private static readonly Color ChangeColor = Colors.DarkOrange;

        private readonly ProcessorContextRule _processorContext;

        public SearchHighlightEffect(ProcessorContextRule processorContext)
        {
            _processorContext = processorContext;
        }

        /// <summary>
        /// The cells searched; null for the whole document.
        /// </summary>
        public CellSelection Selection { get; set; }

        public bool ShowChanges { get; set; }

        public bool HighlightChanges { get; set; }

        public bool HighlightMatches { get; set; }

        public void Apply(ICellPresenter cellPresenter)
        {
            // Without a context or cell processor there is nothing to match against, so presenters
            // are left untouched.
            if (_processorContext?.CellProcessor == null)
                return;

            // This column test covers headers and cells alike, so headers outside the selected
            // columns stay unmarked.
            if (Selection != null && !Selection.Bounds.ContainsColumn(cellPresenter.Column))
                return;

            if (cellPresenter is CellPresenterCellText cell)
            {
                if (Selection != null && !Selection.Bounds.ContainsRow(cell.Row))
                    return;

                Present(cell.Column, cell.Row, cell.CellText, value => cell.CellText = value,
                    () => cell.BackgroundColor = MatchColor, () => { cell.IsItalic = true; if (HighlightChanges) cell.TextColor = ChangeColor; });
            }
            else if (cellPresenter is CellPresenterColumnHeader header)
            {
                // Headers are passed as row -1, which Present treats as having no row value.
                Present(header.Column, -1, header.ColumnName, value => header.ColumnName = value,
                    () => header.BackgroundColor = MatchColor, () => { header.IsItalic = true; if (HighlightChanges) header.TextColor = ChangeColor; });
            }
        }

        private void Present(int column, int row, string text, System.Action<string> setText, System.Action markMatch, System.Action markChange)
        {
            if (!_processorContext.IsMatch(column, row, text))
                return;

            if (HighlightMatches)
                markMatch();

            // The column bound guards the View.Columns lookup for presenters past the view's
            // column count.
            if (ShowChanges && column < _processorContext.View.Columns.Count)
            {
                // Row -1 (a header) or a row past the view's end gives a null row value instead of
                // an index error.
                var rowValue = row >= 0 && row < _processorContext.View.Rows.Count ? _processorContext.View.Rows[row] : null;
                string changed = _processorContext.ProcessValue(_processorContext.View.Columns[column], rowValue, row, text);
                // string.Equals compares ordinally, so a replace that only changes letter case
                // still counts as a change.
                if (!string.Equals(changed, text))
                {
                    setText(changed);
                    markChange();
                }
            }
        }
    }
}
