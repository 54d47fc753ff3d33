/*
 * Removes the row sort from the active side's data view, but only when editing is allowed and no
 * compare document is open. Execute first checks CanExecute. For a ViewTable it saves the current
 * sort and row order, then sets the sort to empty, and returns the saved state in an
 * ActionCaptureSortChange. Other view kinds have their sort cleared but get no capture.
 */
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    public class CmdActionRowSortClearView : CmdActionBase
    {
        public CmdActionRowSortClearView()
        {

        }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam)) return null;

            View view = context.ResolveSide().Presenter.DocumentView.DataView;
            var viewTable = (view is ViewTable);
            IDIndexStatic64<Row> rowOrderIDUndo = null;
            RowSort sortUndo = null;

            if (viewTable)
            {
                sortUndo = view.Rows.Sort.Clone();
                rowOrderIDUndo = view.Rows.GetRowOrder();
            }

            view.Rows.Sort = RowSort.Empty;

            if (viewTable) return new ActionCaptureSortChange(this, context, rowOrderIDUndo, sortUndo);
            return null;
        }

        public static bool CanExecute(ActionContext context, object objParam)
        {
            if (!context.CanEditAll()) return false;
            if (context.HasCompareDocument()) return false;
            // The command is available only while the view has a sort; an already empty sort makes
            // it unavailable.
            if (!context.ResolveSide().Presenter.DocumentView.DataView.Rows.Sort.IsEmpty()) return true;

            return false;
        }
    }
}
