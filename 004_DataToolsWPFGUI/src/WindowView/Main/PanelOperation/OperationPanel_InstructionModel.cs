/*
 * Model for the instruction tab of the operation area. It takes only a zone, holds no operation
 * definition and no state of its own.
 */
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;
using System.ComponentModel;
using IViewModelContainer = WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces.IViewModelContainer;


namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Instruciton for operation tab
  /// </summary>
  public class OperationPanel_InstructionModel : BaseComponentViewModel, IPanelOperation, INotifyPropertyChanged
  {

    public OperationPanel_InstructionModel(ZoneBase zoneArea)
      : base(zoneArea)
    {
    }

    /// <summary>
    /// The body is empty because the model holds nothing of its own to release.
    /// </summary>
    protected override void DisposeObject()
    {
    }

  }
}
