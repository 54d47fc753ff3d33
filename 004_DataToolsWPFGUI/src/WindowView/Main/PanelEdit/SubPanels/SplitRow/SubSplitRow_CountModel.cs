using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;

using DataTools.Engine.Operation.Definition.RowSplit;
using DataTools.WPFGUI.WindowView.Main.Interface;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Shared;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow
{
	public class SubSplitRow_CountModel : SubSplitRow_BaseModel<SplitShape_RowCount>
	{
		#region Constructor
		/// <summary>
		/// Editor model for a split by a fixed row count. It adds no state beyond the base rule.
		/// </summary>
		public SubSplitRow_CountModel(ZoneBase zoneParent, IPanelEdit panelEdit, SplitShape_RowCount ruleEdit) : base(zoneParent, panelEdit, ruleEdit)
		{
			//Determine if we are sitting in design mode
			BaseCoreViewModel.InDesignMode();
		}
		#endregion //Constructor

		#region Dispose

		protected override void DisposeObject()
		{
			//Determine if we are sitting in design mode
			BaseCoreViewModel.InDesignMode();

			base.DisposeObject();
		}
		#endregion //Dispose

		#region Properties

		public override string Title
		{ get { return "Split Column"; } }
		#endregion //Properties

		public override bool PeriodCallback()
		{
			return false;
		}

		public override void SaveSettings()
		{
			//Nothing to save, or any controls that want to store settings and state
		}
	}
}
