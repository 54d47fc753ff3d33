// Command Structure
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
    /// <summary>
    /// Toggles between Always and Never; any other mode, such as Expand, switches to Always.
    /// </summary>
    public class CmdAutoHeightSingle : ICommand
    {
        private CmdAutoHeightSingle() { }

        #region ICommand Members
        public bool Execute(ITarget target, object[] aobjParams)
        {
            IGridDisplay igdTarget = (IGridDisplay)target.Control;
            igdTarget.AutoHeightMode = igdTarget.AutoHeightMode == EditorGridView.AutoHeight.Always ? EditorGridView.AutoHeight.Never : EditorGridView.AutoHeight.Always;
            return true;
        }
        #endregion

        public static CommandState GetCommandState(ITarget target)
        {
            IGridDisplay igdTarget = target.Control as IGridDisplay;
            CommandState cs = CommandState.Hidden;
            if (igdTarget != null)
            {
                cs = cs | CommandState.Active;
                // Checked only while the mode is Always.
                cs = cs | (igdTarget.AutoHeightMode == EditorGridView.AutoHeight.Always ? CommandState.Checked : CommandState.Hidden);
            }
            return cs;
        }
    }
}
