using DataTools.Engine.Operation.Definition;
using DataTools.WPFGUI.ViewControl.ColumnSelectMulti;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Editor panel model of the operation; its state is the operation definition. The picked
    /// columns are the columns merged, in the order picked.
    /// </summary>
    public class EditPanel_MergeColumnModel : EditPanel_BaseModel<OperationDefinition_MergeColumn>
    {
        private readonly ColumnSelectMultiControlModel _columnSelectMerge;

        public EditPanel_MergeColumnModel(ZoneBase zoneParent, OperationDefinition_MergeColumn operationDefinition)
            : base(zoneParent, operationDefinition)
        {
            _columnSelectMerge = CreateColumnSelect("Columns to Merge", Operation.ColumnsMerge);
        }

        public ColumnSelectMultiControlModel ColumnSelectMerge => _columnSelectMerge;
    }
}
