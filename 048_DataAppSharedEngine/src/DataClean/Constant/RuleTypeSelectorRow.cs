namespace DataApp.Shared.Engine.DataClean.Constant
{
    /// <summary>
    /// The kinds of row selector.
    /// </summary>
    public enum RuleTypeSelectorRow
    {
        All,
        Header,
        Empty,
        Filter
    }
}
