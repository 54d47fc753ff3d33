/*
 * Panel for the merge-column operation. It adds nothing to OperationPanel_BaseModel except fixing
 * T to OperationDefinition_MergeColumn, so Operation is typed to that definition.
 */
using DataTools.Engine.Operation.Definition;
using DataTools.Engine.Operation.Execution;
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;


namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Operation panel for merging columns.
  /// </summary>
  public class OperationPanel_MergeColumnModel : OperationPanel_BaseModel<OperationDefinition_MergeColumn>
  {
    /// <summary>
    /// The definition is stored by the base constructor and read back unchanged through Operation.
    /// </summary>
    public OperationPanel_MergeColumnModel(ZoneBase zoneParent, OperationDefinition_MergeColumn operationDefinition)
      : base(zoneParent, operationDefinition)
    {
      BaseCoreViewModel.InDesignMode();
    }

    /// <summary>
    /// There is nothing of its own to free, so disposal passes straight to the base.
    /// </summary>
    protected override void DisposeObject()
    {
      base.DisposeObject();
    }

  }
}
