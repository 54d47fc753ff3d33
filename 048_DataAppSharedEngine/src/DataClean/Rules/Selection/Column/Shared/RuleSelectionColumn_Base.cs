namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared
{
    /// <summary>
    /// Chooses the columns an operation works on; CreateProcessor gives a ProcessorSelectionColumn_Base.
    /// </summary>
    public abstract class RuleSelectionColumn_Base : CleanRule_Base
    {
    }
}
