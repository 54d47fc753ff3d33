// Command Structure
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	public class CmdZoomIn : CmdZoom
	{
		/// <summary>
		/// Fixes the step at +1, the opposite of CmdZoomOut's -1; CmdZoom.Execute passes it to
		/// IGridDisplay.Zoom.
		/// </summary>
		private CmdZoomIn()
		{
			ZoomFactor = 1f;
		}
	}
}
