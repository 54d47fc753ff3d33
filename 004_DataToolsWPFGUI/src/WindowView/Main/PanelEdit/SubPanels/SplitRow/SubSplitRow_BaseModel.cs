/*
 * Generic sub-panel model for one split rule. It keeps the SplitShape it was built with, exposes
 * it as Rule, and reports readiness by asking that rule. PeriodCallback returns false and
 * SaveSettings has an empty body.
 */
using DataTools.Engine.Operation.Definition.RowSplit;
using DataTools.WPFGUI.Model;
using DataTools.WPFGUI.WindowView.Main.Interface;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Shared;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModelList;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow
{
    public class SubSplitRow_BaseModel<TRule> : SubPanel_BaseModel
        where TRule : SplitShape_Base
    {
        private readonly TRule _rule;

        public SubSplitRow_BaseModel(ZoneBase zoneParent, IPanelEdit panelEdit, TRule rule) : base(zoneParent, panelEdit)
        {
            _rule = rule;

            InDesignMode();
        }

        protected override void DisposeObject()
        {
            InDesignMode();
            base.DisposeObject();
        }

        public override string Title => $"Split Column";

        public TRule Rule => _rule;

        /// <summary>
        /// A null rule counts as not ready, which makes the split editor's ShowWarningOptions true.
        /// </summary>
        public override bool CanExecute()
        {
            if (_rule == null) return false;

            return _rule.CanExecute();
        }

        public override bool PeriodCallback()
        {
            return false;
        }

        public override void SaveSettings()
        {
        }
    }
}
