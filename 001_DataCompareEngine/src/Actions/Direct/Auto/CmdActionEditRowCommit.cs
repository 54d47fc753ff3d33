/*
 * Overwrites the cells of row RowNumber in the resolved side's data view with UpdateValues and
 * wraps the writes in a capture on the view's source. It returns null and begins no capture when
 * the values are null or empty or when the row index is out of range.
 */
using System.ComponentModel;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Auto
{
    [DisplayName("Row Edit")]
    public class CmdActionEditRowCommit : CmdActionBase
    {
        public CmdActionEditRowCommit() { }

        public int RowNumber { get; set; }

        public string[] UpdateValues { get; set; }

        public override ActionCapture Execute(ActionContext context, object? objParam)
        {
            View view =
                context.ResolveSide().Presenter.DocumentView.DataView;

            CellSelection selection =
                context.ResolveSide().Presenter.Selection;

            // The stored UpdateValues are the default for GetParameter, so they are reused when
            // the parameter supplies none.
            UpdateValues = objParam.GetParameter<string[]>(UpdateValues);

            if (UpdateValues != null && UpdateValues.Length > 0 &&
                view.Rows.IsIndexInRange(RowNumber))
            {
                view.Source.BeginCapture();

                // Writes stop at the shorter of the column count and the value count. With 5
                // columns and 3 values, columns 0 to 2 change and columns 3 to 4 keep their text;
                // surplus values are ignored.
                for (int index = 0; index < view.Columns.Count; index++)
                {
                    if (index >= UpdateValues.Length) break;

                    view.Rows[RowNumber][index] 
                        = UpdateValues[index];
                }

                return new ActionCaptureGridChange(this, context,
                    selection, view.Source.EndCapture());
            }

            return null;
        }

        public static bool CanExecute(ActionContext context, object? objParam)
        {
            if (context?.ResolveSide()?.Document == null) return false;
            if (context?.ResolveSide()?.Presenter?.DocumentView == null) return false;

            return true;
        }
    }
}
