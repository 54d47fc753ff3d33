using DataTools.Engine.Operation.Definition;
using DataTools.WPFGUI.ViewControl.ColumnSelectMulti;
using DataTools.WPFGUI.ViewControl.TextFileInput;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Editor panel model of the operation; its state is the operation definition. The picked
    /// columns make the key; the compare file is read with its own delimiters.
    /// </summary>
    public class EditPanel_DeduplicateRowModel : EditPanel_BaseModel<OperationDefinition_DeduplicateRow>
    {
        private readonly ColumnSelectMultiControlModel _columnSelectKey;
        private readonly TextFileSourceModel _fileSourceCompare;

        public EditPanel_DeduplicateRowModel(ZoneBase zoneParent, OperationDefinition_DeduplicateRow operationDefinition)
            : base(zoneParent, operationDefinition)
        {
            _columnSelectKey = CreateColumnSelect("Key Columns", Operation.ColumnsKey);
            _fileSourceCompare = new TextFileSourceModel(Operation.DelimitersCompare);
        }

        public ColumnSelectMultiControlModel ColumnSelectKey => _columnSelectKey;

        public TextFileSourceModel FileSourceCompare => _fileSourceCompare;
    }
}
