/*
 * Panel for the split-row operation. It only fixes T of OperationPanel_BaseModel to
 * OperationDefinition_SplitRow and adds no state or behaviour.
 */
using DataTools.Engine.Operation.Definition;
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;


namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Operation panel required to implement a split row operation
  /// </summary>
  public class OperationPanel_SplitRowModel : OperationPanel_BaseModel<OperationDefinition_SplitRow>
  {

    /// <summary>
    /// The base constructor keeps the definition, and Operation exposes it typed as the split-row
    /// definition.
    /// </summary>
    public OperationPanel_SplitRowModel(ZoneBase zoneParent, OperationDefinition_SplitRow operationDefinition)
      : base(zoneParent, operationDefinition)
    {
      BaseCoreViewModel.InDesignMode();
    }

    /// <summary>
    /// There are no own resources, so disposal simply defers to the base.
    /// </summary>
    protected override void DisposeObject()
    {
      base.DisposeObject();
    }

  }
}
