using LicenseTool.ViewModel.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using System.ComponentModel;

namespace LicenseTool.ViewModel.WindowModel.Main.Panel
{
    /// <summary>
    /// This is the instruction panel for the initial splash opening state of the WindowMainModel.
    /// </summary>
    public class PanelInstructionModel
        : BaseComponentViewModel,
            ILicensePanel, INotifyPropertyChanged
    {
        /// <summary>
        /// The splash panel has no state or tasks of its own. It exists so PanelCurrent has
        /// something to show before any scan.
        /// </summary>
        public PanelInstructionModel(ZoneBase zoneArea)
            : base(zoneArea)
        {
        }

        /// <summary>
        /// There is nothing to release here, so base disposal is not called.
        /// </summary>
        protected override void DisposeObject()
        { }
    }
}
