// Command Structure
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
    /// <summary>
    /// Flips the grid's automatic row height: SingleLine becomes None, and any other mode, Expand
    /// included, becomes SingleLine, so this and CmdAutoHeightExpand never hold both modes at once.
    /// </summary>
    public class CmdAutoHeightSingle : ICommand
    {
        private CmdAutoHeightSingle() { }

        #region ICommand Members
        public bool Execute(ITarget target, object[] aobjParams)
        {
            // The hard cast throws InvalidCastException for a control that is not an IGridDisplay;
            // GetCommandState reports Executable only when the control is one.
            IGridDisplay igdTarget = (IGridDisplay)target.Control;
            igdTarget.AutoHeightMode = igdTarget.AutoHeightMode == EditorGridView.AutoHeight.SingleLine ? EditorGridView.AutoHeight.None : EditorGridView.AutoHeight.SingleLine;
            return true;
        }
        #endregion

        public static CommandState GetCommandState(ITarget target)
        {
            IGridDisplay igdTarget = target.Control as IGridDisplay;
            CommandState cs = CommandState.None;
            if (igdTarget != null)
            {
                cs = cs | CommandState.Executable;
                // Checked only while SingleLine is the current mode; with Expand or None active,
                // the state is Executable alone.
                cs = cs | (igdTarget.AutoHeightMode == EditorGridView.AutoHeight.SingleLine ? CommandState.Checked : CommandState.None);
            }
            return cs;
        }
    }
}
