/*
 * Item model that carries only a machine identifier string, set through SetAndNotify.
 */
using LicenseTool.ViewModel.Model;
using WelmeLio.ApplicationCore.WPF.Component.ViewModel;

namespace LicenseTool.ViewModel.WindowModel.Main.Panel
{
    public class ContentMachineModel : LicenseItemModel
    {
        public ContentMachineModel()
        { }

        string _machineId;

        public string MachineID
        {
            get => _machineId;
            set => SetAndNotify(ref _machineId, value);
        }
    }
}
