namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared
{
    /// <summary>
    /// A column an add operation makes: its name and the value of its cells.
    /// </summary>
    public class AddColumn
    {
        public string Name { get; set; } = "New Column";

        public string Value { get; set; } = string.Empty;
    }
}
