/*
 * Base for edit sub-panels. It keeps the owning edit panel given at construction and leaves Title,
 * CanExecute, PeriodCallback and SaveSettings to subclasses. The split-rows editor calls
 * SaveSettings and then Dispose when it swaps panels.
 */
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Shared
{
    public abstract class SubPanel_BaseModel : BaseComponentViewModel, IEditSubPanel
    {
        private readonly IPanelEdit _panelEdit;

        public abstract string Title { get; }

        public SubPanel_BaseModel(ZoneBase zoneParent, IPanelEdit panelEdit) : base(zoneParent)
        {
            _panelEdit = panelEdit;

            InDesignMode();
        }

        protected override void DisposeObject()
        {
            InDesignMode();
            base.DisposeObject();
        }

        public IPanelEdit Parent => _panelEdit;

        public abstract bool CanExecute();

        public abstract bool PeriodCallback();

        public abstract void SaveSettings();
    }
}
