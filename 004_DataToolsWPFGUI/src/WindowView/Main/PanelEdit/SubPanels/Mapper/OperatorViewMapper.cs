/*
 * Builds the sub-panel view model for a row-split rule by looking up the rule's runtime type in a
 * static map that the static constructor fills once. Row-count rules map to
 * SubSplitRow_CountModel, row-ratio rules to SubSplitRow_RatioModel, and column-value rules to
 * SubSplitRow_ValueModel. Both factory methods pass the zone, panel and rule as constructor
 * arguments in that order, which matches the constructor of each registered view model. A new rule
 * type needs its own Register line here.
 */
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;

using DataTools.Engine.Operation.Definition.RowSplit;
using DataTools.WPFGUI.WindowView.Main.Interface;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Shared;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Mapper
{
	public static class OperatorViewMapper
	{
		#region Variable

		private static readonly TypeToConstructorMappper s_splitOptionToModelMap;

		#endregion //Variable

		#region Constructor
		static OperatorViewMapper()
		{
			s_splitOptionToModelMap = new TypeToConstructorMappper();
			s_splitOptionToModelMap.Register<SplitShape_RowCount, SubSplitRow_CountModel>();
			s_splitOptionToModelMap.Register<SplitShape_RowRatio, SubSplitRow_RatioModel>();
			s_splitOptionToModelMap.Register<SplitShape_ColumnValue, SubSplitRow_ValueModel>();
		}
		#endregion //Constructor

		public static TViewModel CreateSplitOptionViewModel<TRule, TViewModel>(ZoneBase parentZone, IPanelEdit documentContainer, TRule tRule)
			where TRule : SplitShape_Base
			where TViewModel : SubSplitRow_BaseModel<TRule>
		{
			// The generic overload returns the requested view model type directly, with no cast by
			// the caller.
			return s_splitOptionToModelMap.Create<TRule, TViewModel>(tRule, new object[] { parentZone, documentContainer, tRule });
		}

		public static SubPanel_BaseModel CreateSplitOptionViewModel(ZoneBase parentZone, IPanelEdit documentContainer, SplitShape_Base tRule)
		{
			// The as cast yields null if the created object is not a SubPanel_BaseModel.
			return s_splitOptionToModelMap.Create(tRule, new object[] { parentZone, documentContainer, tRule }) as SubPanel_BaseModel;
		}
	}
}
