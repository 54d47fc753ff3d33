/*
 * Row-move command set to the Top movement, with the move itself done by the base class.
 * GetCommandState enables it only for an editable whole-row selection over a View that does not
 * already start at row 0.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using static WelmeLio.Core.DynamicTable.GUI.Commands.Shared;
using ReportSource = WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI.Commands.RowEdit
{
    public class CmdRowMoveTop : CmdRowMove
    {
        CmdRowMoveTop()
        {
            this.Movement = MovementVirtical.Top;
        }

        public static CommandState GetCommandState(ITarget target)
        {
            ICellSelectionContainer cscSrc = target.Control as ICellSelectionContainer;

            return cscSrc != null
                && cscSrc.DataSource is ReportSource.Views.View
                && cscSrc.Selection.IsRows()
                && !cscSrc.Selection.IsReadOnly()
                && cscSrc.Selection.Bounds.TopRow > 0
                ? CommandState.Executable
                : CommandState.Block;
        }
    }
}
