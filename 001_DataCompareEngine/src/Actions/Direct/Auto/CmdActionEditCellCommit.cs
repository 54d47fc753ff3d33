/*
 * Writes one text value into every cell of a block and returns a grid-change capture. The cells
 * come from the preset Cells iterator when it is a CellIteratorSource, and otherwise from the
 * resolved side's data view and current selection. The edit sits between BeginCapture and
 * EndCapture on the view's source, so the capture holds the changes.
 */
using System;
using System.ComponentModel;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Auto
{
    [DisplayName("Cell Edit")]
    public class CmdActionEditCellCommit : CmdActionBase
    {
        public CmdActionEditCellCommit()
        {
            this.Cells = null;
        }

        public ICellIterator Cells { get; set; }

        public override ActionCapture Execute(ActionContext context, object? objParam)
        {
            // String.Empty is the default passed to GetParameter, so without a string parameter
            // the cells are set to empty.
            string value = objParam.GetParameter<string>(String.Empty);
            View view;
            CellSelection selection;
            ICellIterator iterator;

            // A preset iterator supplies both the view and a block-shaped selection built from its
            // bounds; that selection is only used for the returned capture.
            if (Cells is CellIteratorSource field_source)
            {
                view = (field_source.Source as View);
                selection = new CellSelection(CellBlock.Shape.Block, field_source.Bounds);
                iterator = field_source;
            }
            else
            {
                view = context.ResolveSide().Presenter.DocumentView.DataView;
                selection = context.ResolveSide().Presenter.Selection;
                iterator = new CellIteratorSource(view, selection.Bounds);
            }

            view.Source.BeginCapture();
            view.SetValue(iterator, value);

            return new ActionCaptureGridChange
                (this, context, selection, view.Source.EndCapture());
        }

        public static bool CanExecute(ActionContext context, object? objParam)
        {
            if (context?.ResolveSide()?.Document == null) return false;
            if (context?.ResolveSide()?.Presenter?.DocumentView == null) return false;

            return true;
        }
    }
}
