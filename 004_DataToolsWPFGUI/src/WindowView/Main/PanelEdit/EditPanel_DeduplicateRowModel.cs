using DataTools.Engine.Operation.Definition;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Editor panel model of the operation; its state is the operation definition.
    /// </summary>
    public class EditPanel_DeduplicateRowModel : EditPanel_BaseModel<OperationDefinition_DeduplicateRow>
    {
        public EditPanel_DeduplicateRowModel(ZoneBase zoneParent, OperationDefinition_DeduplicateRow operationDefinition)
            : base(zoneParent, operationDefinition)
        {
        }
    }
}
