using DataTools.Engine.Operation.Definition;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Editor panel model of the operation; its state is the operation definition.
    /// </summary>
    public class EditPanel_MergeRowModel : EditPanel_BaseModel<OperationDefinition_MergeRow>
    {
        public EditPanel_MergeRowModel(ZoneBase zoneParent, OperationDefinition_MergeRow operationDefinition)
            : base(zoneParent, operationDefinition)
        {
        }
    }
}
