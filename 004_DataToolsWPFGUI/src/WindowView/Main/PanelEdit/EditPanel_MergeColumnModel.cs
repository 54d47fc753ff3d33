using DataTools.Engine.Operation.Definition;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Editor panel model of the operation; its state is the operation definition.
    /// </summary>
    public class EditPanel_MergeColumnModel : EditPanel_BaseModel<OperationDefinition_MergeColumn>
    {
        public EditPanel_MergeColumnModel(ZoneBase zoneParent, OperationDefinition_MergeColumn operationDefinition)
            : base(zoneParent, operationDefinition)
        {
        }
    }
}
