/*
 * Renames the columns covered by the current selection on the resolved side and records the rename
 * as a grid capture. After the rename, the document configuration's HasHeader is set to true, and
 * that property change is pushed onto the same capture's property undo list.
 */
using System.ComponentModel;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.ActionUndoStructure.Helper;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Auto
{
    [DisplayName("Column Name Edit")]
    public class CmdActionEditColumnCommit : CmdActionBase
    {
        public CmdActionEditColumnCommit() { }

        public string UpdateValue { get; set; }

        public override ActionCapture Execute(ActionContext context, object? objParam)
        {
            View view = 
                context.ResolveSide().Presenter.DocumentView.DataView;

            CellSelection selection =
                context.ResolveSide().Presenter.Selection;

            CellIteratorSource itr
                = new CellIteratorSource(view, selection.Bounds);

            // The last stored UpdateValue is the default passed to GetParameter and is overwritten
            // with the result, so a later run without a parameter reuses it.
            UpdateValue = objParam.GetParameter<string>(UpdateValue);

            view.Source.BeginCapture();
            view.ColumnsRename(itr, UpdateValue);

            var capture = new ActionCaptureGridChange(this, context,
                selection, view.Source.EndCapture());

            // This runs after EndCapture, so the HasHeader change lies outside the grid capture
            // and is tracked only through this property undo list.
            capture.ProperyUndoList.Push(
                PropertySetHelper.SetAndKeep(
                    context.ResolveSide().Document.Configuration, 
                    "HasHeader", true));

            return capture;
        }

        public static bool CanExecute(ActionContext context, object? objParam)
        {
            if (context?.ResolveSide()?.Document == null) return false;
            if (context?.ResolveSide()?.Presenter?.DocumentView == null) return false;

            return true;
        }
    }
}
