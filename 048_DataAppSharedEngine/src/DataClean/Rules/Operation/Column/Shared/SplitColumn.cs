namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared
{
    /// <summary>
    /// A column a split operation fills with one part of the split value.
    /// </summary>
    public class SplitColumn
    {
        public string Name { get; set; } = "Split";
    }
}
