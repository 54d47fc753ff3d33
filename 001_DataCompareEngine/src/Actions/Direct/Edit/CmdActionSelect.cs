/*
 * Changes the active side's selection according to a SelectionScope parameter: select everything,
 * clear it, expand the current bounds to whole rows or columns, or reduce them to cells.
 * CanExecute and Execute read the same parameter with None as the default, so a missing parameter
 * clears the selection. Execute calls the matching presenter method and returns no capture.
 */
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.MVVM.Extensions;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    public class CmdActionSelect : CmdActionBase
    {
        public CmdActionSelect()
        {
        }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam)) return null;

            var selectionScope = objParam.GetParameter(SelectionScope.None);
            // This is read before any change, so the Row, Column and Cell cases work from the
            // selection as it was.
            var selection = context.ResolveSide().Presenter.Selection;

            switch (selectionScope)
            {
                case SelectionScope.All:
                    context.ResolveSide().Presenter.SelectAll(true);
                    break;
                case SelectionScope.None:
                    context.ResolveSide().Presenter.SelectAll(false);
                    break;
                case SelectionScope.Row:
                    // This passes TopRow and Height. For example, bounds starting at row 3 with
                    // height 2 select rows 3 and 4.
                    context.ResolveSide().Presenter.SelectRows(selection.Bounds.TopRow, selection.Bounds.Height);
                    break;
                case SelectionScope.Column:
                    context.ResolveSide().Presenter.SelectColumns(selection.Bounds.LeftColumn, selection.Bounds.Width);
                    break;
                case SelectionScope.Cell:
                    context.ResolveSide().Presenter.SelectCells(selection.Bounds);
                    break;
            }

            return null;
        }

        public static bool CanExecute(ActionContext context, object objParam)
        {
            if (!context.CanReadAll()) return false;

            var selectionScope = objParam.GetParameter(SelectionScope.None);
            var selection = context.ResolveSide().Presenter.Selection;

            switch (selectionScope)
            {
                case SelectionScope.All:
                    return true;
                case SelectionScope.None:
                    return true;
                case SelectionScope.Row:
                case SelectionScope.Column:
                    // Row and Column scope need a plain cell selection; a selection that already
                    // spans whole rows or columns has nothing to expand.
                    return (!selection.IsEmpty() && !selection.IsRows() && !selection.IsColumns());
                case SelectionScope.Cell:
                    // Cell scope is the reverse: it applies only to a row or column selection,
                    // which it reduces to its bounding cells.
                    return (selection.IsRows() || selection.IsColumns());
            }

            return false;
        }
    }
}
