using DataTools.Engine.Operation.Definition;
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;


namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Operation panel used to executing a deduplication of rows by value from another file
  /// </summary>
  public class OperationPanel_DeduplicateRowModel : OperationPanel_BaseModel<OperationDefinition_DeduplicateRow>
  {
    /// <summary>
    /// Panel for row deduplication; the definition is kept by the base class and exposed through
    /// Operation.
    /// </summary>
    public OperationPanel_DeduplicateRowModel(ZoneBase zoneParent, OperationDefinition_DeduplicateRow operationDefinition)
      : base(zoneParent, operationDefinition)
    {
      // The result of the design-mode check is discarded, so this call has no effect on
      // construction.
      BaseCoreViewModel.InDesignMode();
    }

    /// <summary>
    /// Adds no cleanup of its own; the base release still runs.
    /// </summary>
    protected override void DisposeObject()
    {
      base.DisposeObject();
    }

  }
}
