using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataTools.Engine.Operation.Definition.Shared
{
    /// <summary>
    /// A column of the source table, kept by name so it can be found again in the table read at
    /// execution.
    /// </summary>
    public class ColumnRef : OperationElement
    {
        private string _name;

        public ColumnRef()
        { }

        public ColumnRef(IDataColumn column)
        {
            _name = column?.Name;
        }

        public string Name { get => _name; set => SetAndNotify(ref _name, value); }

        public override string ToString() => _name;
    }
}
