/*
 * Moves the selection of the panel resolved from the context to the next or previous cell whose
 * left and right values differ, as chosen by a navigation parameter. Execute checks CanExecute and
 * then picks a start cell, and whether that cell may match, from the navigation type and the
 * current selection. It then builds a cell iterator over the grid spanned by the resolved columns
 * and compared rows, and walks it forward with FindNext or backward with FindPrevious. IsDifferent
 * tests each visited cell, and a hit becomes the new single-cell selection and is brought into
 * view; otherwise a result message reports that nothing was found.
 */
using System;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Document.Compare.Extensions;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;

namespace DataCompare.WPFGUI.ActionView.CompareNavigate
{
    /// <summary>
    /// handle cell navigation other than coordinate entry
    /// </summary>
    public class CmdActionCellNavigate: Engine.Actions.Shared.CmdActionBase
    {
        #region Constructors

        public CmdActionCellNavigate()
        { }
        #endregion

        #region Command Methods

        /// <summary>
        /// Returns null on every path, so the result is the changed selection of the source panel
        /// or ResultMessage. A missing panel or compare document stops it before any search.
        /// </summary>
        public override ActionCapture? Execute(ActionContext context, object? objParams)
        {
            if (!CanExecute(context, objParams))
            {
                return null;
            }
            // The parameter may be absent; with no value neither switch below runs, so no search
            // is made.
            NavigationType? navType = objParams.GetParameter<NavigationType?>();
            IDocumentPanelData? source = context?.ResolveSide()?.Presenter as IDocumentPanelData;
            Engine.Document.Compare.DocumentCompare? compareDocument = context?.CompareDocument;
            if (source == null)
            {
                return null;
            }

            if (compareDocument == null)
            {
                return null;
            }
            // The selection is read once here, before a match replaces it, so every start cell
            // below refers to the selection as it was when the command began.
            CellSelection selection = source.Selection;
            Cell gotoCell = Cell.Empty;
            bool includeCurrent = false;
            Cell topLeft = new Cell(0, 0);
            // The far corner is the last column by the last row, as CellRect is inclusive. With 5
            // columns and 10 rows it is (4, 9).
            Cell bottomRight = new Cell(
                context.CompareDocument.ResolveColumns(context.LeftActive).Count - 1,
                context.CompareDocument.RowsCompare.Count - 1);
            // A comparison left with no rows or columns has no cell to find.
            if (bottomRight.Row < 0 || bottomRight.Column < 0)
            {
                ResultMessage = "No cell found.";
                return null;
            }
            if (navType.HasValue)
            {
                switch (navType.Value)
                {
                    case NavigationType.First:
                        gotoCell = topLeft;
                        includeCurrent = true;
                        break;
                    case NavigationType.Above:
                        // Above starts one row above the selection's bottom-right corner, includes
                        // that cell and searches backward: with bounds (2,5) to (3,7) the search
                        // starts at column 3, row 6. With no selection it starts at the last cell.
                        if (selection.HasBounds())
                        {
                            gotoCell = selection.Bounds.BottomRightCell();
                            gotoCell = gotoCell.ChangeRow(gotoCell.Row - 1);
                            includeCurrent = true;
                        }
                        else
                        {
                            gotoCell = bottomRight;
                            includeCurrent = true;
                        }
                        break;
                    case NavigationType.Next:
                        // Next starts at the selection's top-left without including it, so the
                        // current cell itself is skipped; with no selection the first cell is tested.
                        gotoCell = selection.HasBounds() ? selection.Bounds.TopLeftCell() : topLeft;
                        includeCurrent = !selection.HasBounds();
                        break;
                    case NavigationType.Last:
                        gotoCell = bottomRight;
                        includeCurrent = true;
                        break;
                    // Below mirrors Above. It starts one row under the selection's top-left corner
                    // and searches forward, so bounds (2,5) to (3,7) start at column 2, row 6.
                    case NavigationType.Below:
                        if (selection.HasBounds())
                        {
                            gotoCell = selection.Bounds.TopLeftCell();
                            gotoCell = gotoCell.ChangeRow(gotoCell.Row + 1);
                            includeCurrent = true;
                        }
                        else
                        {
                            gotoCell = topLeft;
                            includeCurrent = true;
                        }
                        break;
                    case NavigationType.Previous:
                        gotoCell = selection.HasBounds() ? selection.Bounds.BottomRightCell() : bottomRight;
                        // Without a selection the last cell is the first one tested.
                        includeCurrent = !selection.HasBounds();
                        break;
                }
            }

            // The iterator spans the whole grid and is placed on gotoCell. The search moves it in
            // place, so afterwards its Position is the match, or it is no longer valid.
            ICellIterator iter = source.CreateCellIterator(new CellRect(topLeft, bottomRight), gotoCell, false);
            if (navType.HasValue)
            {
                switch (navType.Value)
                {
                    // First, Next and Below search forward and the other three backward. A match
                    // first becomes the selection and then the same cell is scrolled to.
                    case NavigationType.First:
                    case NavigationType.Next:
                    case NavigationType.Below:
                        if (FindNext(iter, includeCurrent, (cell) => IsDifferent(context, cell)))
                        {
                            source.Selection = CellSelection.FromCell(iter.Position);
                            source.GotoCell(iter.Position);
                        }
                        break;
                    case NavigationType.Previous:
                    case NavigationType.Last:
                    case NavigationType.Above:
                        if (FindPrevious(iter, includeCurrent, (cell) => IsDifferent(context, cell)))
                        {
                            source.Selection = CellSelection.FromCell(iter.Position);
                            source.GotoCell(iter.Position);
                        }
                        break;
                }
            }

            // A failed search leaves the iterator invalid, which sets the not-found message; a
            // successful one leaves it on the matched cell.
            if (!iter.IsValid())
            {
                ResultMessage = "No cell found.";
            }
            return null;
        }

        /// <summary>
        /// Requires read access to all sides and a compare document. Only an explicit None is
        /// refused, so a parameter that yields no navigation type still passes.
        /// </summary>
        public static bool CanExecute(ActionContext context, object? objParams)
        {
            if (!ActionHelper.CanReadAll(context))
            {
                return false;
            }

            if (!ActionHelper.HasCompareDocument(context))
            {
                return false;
            }
            NavigationType? navType = objParams.GetParameter<NavigationType?>();
            return !(navType == NavigationType.None);

        }

        /// <summary>
        /// Walks forward from the iterator's position, stepping once first when the start cell must
        /// be skipped, and stops on the first cell funcMatch accepts. Returns true with the
        /// iterator left on that cell, or false once it runs past the range.
        /// </summary>
        private static bool FindNext(ICellIterator cellIterator, bool includeCurrent, Func<ICell, bool> funcMatch)
        {
            if (!includeCurrent)
            {
                cellIterator.MoveNext();
            }
            while (cellIterator.IsValid())
            {
                if (funcMatch(cellIterator.Position))
                {
                    return true;
                }
                
                cellIterator.MoveNext();
            }
            return false;
        }

        /// <summary>
        /// Mirror of FindNext using MovePrevious; the iterator ends on the match or past the start
        /// of the range.
        /// </summary>
        private static bool FindPrevious(ICellIterator cellIterator, bool includeCurrent, Func<ICell, bool> funcMatch)
        {
            if (!includeCurrent)
            {
                cellIterator.MovePrevious();
            }
            while (cellIterator.IsValid())
            {
                if (funcMatch(cellIterator.Position))
                {
                    return true;
                }
                
                cellIterator.MovePrevious();
            }
            return false;
        }

        /// <summary>
        /// Compares the active side's displayed value with the other side's mapped value for the
        /// same row and column, using the compare document's comparer. Any nonzero result counts as
        /// a difference.
        /// </summary>
        private static bool IsDifferent(ActionContext context, ICell cell)
        { 
            Engine.Document.Compare.ColumnCompare left = context.CompareDocument.ResolveColumn(context.LeftActive, cell.Column);
            Engine.Document.Compare.RowCompare row = context.CompareDocument.GetRow(cell.Row);
            
            // A column or row that reports a difference of its own is passed over and never
            // matches here.
            if (left.HasDifference() || row.HasDifference())
            {
                return false;
            }

            string valueLeft = context.CompareDocument.GetValueView(context.LeftActive, row, left);
            string valueRight = context.CompareDocument.GetValueMapped(!context.LeftActive, row, left);
            return context.CompareDocument.Comparer.Compare(valueLeft, valueRight) != 0;
        }
        #endregion
    }
}
