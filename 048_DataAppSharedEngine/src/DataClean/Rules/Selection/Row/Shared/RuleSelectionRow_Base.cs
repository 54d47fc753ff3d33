namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared
{
    /// <summary>
    /// Chooses the rows an operation works on; CreateProcessor gives a ProcessorSelectionRow_Base.
    /// </summary>
    public abstract class RuleSelectionRow_Base : CleanRule_Base
    {
        [System.Xml.Serialization.XmlIgnore]
        public abstract Constant.RuleTypeSelectorRow RuleType { get; }
    }
}
