/*
 * Implements the shared search dialog's find and replace actions for a grid, working on each
 * cell's formatted text through a CellIterator over a CellRect scope. The scope is either the
 * whole data source or the selection bounds captured when the dialog opened, so selecting cells
 * while the dialog is open does not change it. Finding starts from the grid's current cell and
 * ends by selecting the matching cell, which Replace then relies on: it changes only the current
 * cell and then finds the next match.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;

using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.Dialogs.Search;
using WelmeLio.Core.Text.Helper;

namespace WelmeLio.Core.DynamicTable.GUI.Dialogs
{
    /// <summary>
    /// Search and replace over the formatted text of a grid's cells, row by row. A find wraps round
    /// once and selects the next matching cell; the "Selection" scope is the selection held when
    /// the dialog opened.
    /// </summary>
    public class GridSearchInstance : SearchableInstance
    {
        private readonly ICellSelectionContainer _cscTarget;
        /// <summary>
        /// Null until the dialog first opens; afterwards it keeps the bounds from the latest
        /// opening.
        /// </summary>
        private CellRect? _crSelection;

        public GridSearchInstance(Form frmOwner, CommandBroker commandBroker, ICellSelectionContainer cscTarget)
            : base(frmOwner, commandBroker)
        {
            _cscTarget = cscTarget;
        }

        public ICellSelectionContainer Target
        {
            get { return _cscTarget; }
        }

        protected override void OnDialogOpened()
        {
            _crSelection = _cscTarget.Selection.Bounds;
        }

        protected override void OnDialogClosed()
        {
        }

        public override void OnFindNext()
        {
            if (!FindNext())
                MessageBox.Show(Owner, "The search text was not found.", "Find", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public override void OnReplace()
        {
            // Only a current cell that matches is replaced; the search then moves to the next match.
            ICell cellCurrent = _cscTarget.CurrentCell;
            Regex reSearch = SearchReplace.GetSearchRegex();
            if (GetScope().Contains(cellCurrent))
            {
                string strValue = _cscTarget.DataSource.GetFormatedValue(cellCurrent);
                // Regex.Replace changes every match within the cell's text, not only the first.
                if (reSearch.IsMatch(strValue))
                    _cscTarget.DataSource.SetTextValue(cellCurrent, reSearch.Replace(strValue, SearchReplace.ReplaceWithExp));
            }
            OnFindNext();
        }

        public override void OnReplaceAll()
        {
            Regex reSearch = SearchReplace.GetSearchRegex();
            // Replace All walks the whole scope in order without wrapping, leaves the selection
            // alone and reports nothing, even when no cell matched.
            CellIterator ciCells = new CellIterator(_cscTarget.DataSource, GetScope());
            for (ciCells.MoveFirst(); ciCells.IsValid(); ciCells.MoveNext())
            {
                string strValue = ciCells.FormatedValue;
                if (reSearch.IsMatch(strValue))
                    ciCells.FormatedValue = reSearch.Replace(strValue, SearchReplace.ReplaceWithExp);
            }
        }

        private bool FindNext()
        {
            Regex reSearch = SearchReplace.GetSearchRegex();
            bool bUp = SearchReplace.SearchDirection == TextSearch.Direction.Up;
            CellIterator ciCells = new CellIterator(_cscTarget.DataSource, GetScope()) { Wrap = true };
            int nCells = ciCells.Bounds.Size;
            // An empty scope or empty search text counts as not found without moving anything.
            if (nCells <= 0 || SearchReplace.FindWhat.Length == 0)
                return false;
            // With Wrap on, stepping runs past the scope's end back to its start: in a 12-cell
            // scope with the current cell at the 5th, a downward search tests cells 6 to 12, then
            // 1 to 5.
            ciCells.Position = _cscTarget.CurrentCell;
            // Every cell is tested once, the current cell last.
            for (int nCell = 0; nCell < nCells; nCell++)
            {
                if (bUp)
                    ciCells.MovePrevious();
                else
                    ciCells.MoveNext();
                if (reSearch.IsMatch(ciCells.FormatedValue))
                {
                    _cscTarget.SelectCell(Cell.FromICell(ciCells.Position));
                    return true;
                }
            }
            return false;
        }

        private CellRect GetScope()
        {
            // The selection scope falls back to the whole table when no selection has been
            // captured yet.
            if (SearchReplace.SearchScope == SearchReplace.Scope.Selection && _crSelection.HasValue)
                return _crSelection.Value;
            return new CellRect(_cscTarget.DataSource);
        }
    }
}
