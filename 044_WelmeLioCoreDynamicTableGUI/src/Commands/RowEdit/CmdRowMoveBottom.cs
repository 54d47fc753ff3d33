/*
 * Row-move command set to the Bottom movement, with the move itself done by the base class.
 * GetCommandState enables it only for an editable whole-row selection over a View that does not
 * already end on the last row.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using static WelmeLio.Core.DynamicTable.GUI.Commands.Shared;
using ReportSource = WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI.Commands.RowEdit
{
    public class CmdRowMoveBottom : CmdRowMove
    {
        CmdRowMoveBottom()
        {
            this.Movement = MovementVirtical.Bottom;
        }

        public static CommandState GetCommandState(ITarget target)
        {
            ICellSelectionContainer cscSrc = target.Control as ICellSelectionContainer;

            return cscSrc != null
                && cscSrc.DataSource is ReportSource.Views.View
                && cscSrc.Selection.IsRows()
                && !cscSrc.Selection.IsReadOnly()
                && cscSrc.Selection.Bounds.BottomRow < cscSrc.DataSource.Rows.Count-1
                ? CommandState.Executable
                : CommandState.Block;
        }
    }
}
