using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors
{
    /// <summary>
    /// Selects every data row (the header is not a row).
    /// </summary>
    public class RuleSelectionRow_All : RuleSelectionRow_Base
    {
        public override Constant.RuleTypeSelectorRow RuleType => Constant.RuleTypeSelectorRow.All;

        public override object CreateProcessor() => new ProcessorSelectionRow_All();
    }
}
