using DataTools.Engine.Operation.Definition;
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;


namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Operation panel for merging row (lines) sequentially based on a fixed total number
  /// </summary>
  public class OperationPanel_MergeRowModel : OperationPanel_BaseModel<OperationDefinition_MergeRow>
  {
    /// <summary>
    /// Panel for merging rows; the definition is stored by the base class for later reading through
    /// Operation.
    /// </summary>
    public OperationPanel_MergeRowModel(ZoneBase zoneParent, OperationDefinition_MergeRow operationDefinition)
      : base(zoneParent, operationDefinition)
    {
      // The returned design-mode flag is ignored here.
      BaseCoreViewModel.InDesignMode();
    }

    /// <summary>
    /// Holds nothing beyond the base class, so cleanup is the base release only.
    /// </summary>
    protected override void DisposeObject()
    {
      base.DisposeObject();
    }

  }
}
