/*
 * View model for the home editor panel; beyond its base class it only implements IEditorPanel and
 * adds no state.
 */
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataStream.WPFGUI.EditorJob.Shared
{
	public class JobEditor_HomeModel : BaseComponentViewModel, IEditorPanel
	{
		#region Constructor
		public JobEditor_HomeModel()
		{
		}

		protected override void DisposeObject()
		{
			base.DisposeObject();
		}
		#endregion // Constructor
	}
}
