// Forms
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.Forms.CommandStructure.Commands;
using WelmeLio.Core.Forms.CommandStructure.Extension;

using WelmeLio.Core.DynamicTable.GUI.Dialogs;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	/// <summary>
	/// Replaces every match as a single undoable capture.
	/// </summary>
	public class CmdReplaceAllView : CmdReplaceAll
	{
		#region ICommand Members
        private EditCapture _ecUndo;
        private EditCapture _ecRedo;
        public override bool Execute(ITarget target, object[] aobjParams)
		{
            GridSearchInstance gsi = aobjParams.GetParameterAt<GridSearchInstance>(0, null);
            if (gsi != null)
            {
                ViewTable vt = gsi.Target.DataSource as ViewTable;
                if (vt != null)
                {
                    // An open editor is closed first, outside the capture: else it writes its old text back over
                    // the replacement, and its own edit would be undone with it.
                    (gsi.Target as EditorGridView)?.StopEditing();
                    // All replacements fall inside one capture, so one Undo reverts them all.
                    vt.Source.BeginCapture();
                    // A bad search expression throws to the dialog; the capture still ends, so the next replace can begin one.
                    try
                    {
                        gsi.OnReplaceAll();
                    }
                    finally
                    {
                        _ecUndo = vt.Source.EndCapture();
                    }
                    // Zero replacements report false.
                    return _ecUndo.ChangeCount > 0;
                }
            }
			return false;
        }

        public override void Undo()
        {
            if (_ecUndo != null)
            {
                // Each reversal returns the opposite capture; clearing the used one keeps Undo and
                // Redo alternating.
                _ecRedo = _ecUndo.ReverseChanges();
                _ecUndo = null;
            }
        }

        public override void Redo()
        {
            if (_ecRedo != null)
            {
                _ecUndo = _ecRedo.ReverseChanges();
                _ecRedo = null;
            }
        }
		#endregion

		/// <summary>
		/// Available whenever the target's data source is a ViewTable.
		/// </summary>
		public static CommandState GetCommandState(ITarget target)
		{
			ICellSelectionContainer cscTarget = target.Control as ICellSelectionContainer;
			if(cscTarget != null && cscTarget.DataSource is ViewTable)
			{
				return CommandState.Executable;
			}
			return CommandState.None;
		}
	}
}
