// Command Structure
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
    public class CmdZoom : ICommand
    {
        #region Variables
		/// <summary>
		/// Step passed unchanged to IGridDisplay.Zoom; CmdZoomIn sets 1 and CmdZoomOut sets -1 in
		/// their constructors, and it stays 0 if never set.
		/// </summary>
		private float _intZoomFactor;
        #endregion

		/// <summary>
		/// Protected, so instances come only through subclasses that fix a ZoomFactor.
		/// </summary>
		protected CmdZoom() { }

		#region Properties
		public float ZoomFactor
		{
			get { return _intZoomFactor; }
			set { _intZoomFactor = value; }
		}
		#endregion

		#region ICommand Members
		public bool Execute(ITarget target, object[] aobjParams)
		{
			((IGridDisplay)target.Control).Zoom(_intZoomFactor);
			return true;
		}

		#endregion

		/// <summary>
		/// Executable for any IGridDisplay, whatever the current zoom level.
		/// </summary>
		public static CommandState GetCommandState(ITarget target)
		{
			if(target.Control is IGridDisplay)
			{
				return CommandState.Executable;
			}
			return CommandState.None;
		}
	}
}
