/*
 * Describes the choice of the header row as a rule; it carries no settings, so its processor is
 * built with none.
 */
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors
{
    /// <summary>
    /// Selects the header row (the column names).
    /// </summary>
    public class RuleSelectionRow_Header : RuleSelectionRow_Base
    {
        public override Constant.RuleTypeSelectorRow RuleType => Constant.RuleTypeSelectorRow.Header;

        public override object CreateProcessor() => new ProcessorSelectionRow_Header();
    }
}
