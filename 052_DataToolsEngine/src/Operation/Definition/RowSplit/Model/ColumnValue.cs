using DataTools.Engine.Operation.Definition.Shared;

namespace DataTools.Engine.Operation.Definition.RowSplit.Model
{
    /// <summary>
    /// One part of a value split: the column (by name) and the value its rows hold.
    /// </summary>
    public class ColumnValue : OperationElement
    {
        private string _column;
        private string _value = string.Empty;

        public string Column { get => _column; set => SetAndNotify(ref _column, value); }

        public string Value { get => _value; set => SetAndNotify(ref _value, value); }
    }
}
