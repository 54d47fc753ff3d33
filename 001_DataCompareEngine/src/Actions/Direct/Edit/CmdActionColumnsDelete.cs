/*
 * Deletes the columns spanned by the active side's selection and returns the deletion as a
 * grid-change capture. The constructor marks the action as a structure change. Execute reads the
 * selection bounds, opens a capture, deletes the columns, reselects at the same left index and
 * width, and then closes the capture. CanExecute rejects empty and row selections, as well as
 * sides that cannot be edited and contexts that have a compare document.
 */
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Helper;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    public class CmdActionColumnsDelete : CmdActionBase
    {
        public CmdActionColumnsDelete()
        {
            this.StructureChange = true;
        }
        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }

            View viewData = context.ResolveSide().Presenter.DocumentView.DataView;
            CellSelection cellSelection = context.ResolveSide().Presenter.Selection;
            CellIteratorSource cellSource = new CellIteratorSource(viewData, cellSelection.Bounds);
            // Left and width are read before the deletion so the same position can be reselected
            // afterwards. For example, deleting columns 3 to 5 reselects three columns from index
            // 3, which now hold the columns that shifted into those places.
            int left = cellSelection.Bounds.LeftColumn;
            int wide = cellSelection.Bounds.Width;

            viewData.Source.BeginCapture();
            viewData.ColumnsDelete(cellSource);
            context.ResolveSide().Presenter.SelectColumns(left, wide);

            // The selection object taken before the deletion is the one stored with the capture.
            return new ActionCaptureGridChange(this, context, cellSelection, viewData.Source.EndCapture());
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
            if (context.ResolveSide().Presenter.Selection.IsEmpty() || context.ResolveSide().Presenter.Selection.IsRows())
            {
                return false;
            }
            return true;
        }
    }
}
