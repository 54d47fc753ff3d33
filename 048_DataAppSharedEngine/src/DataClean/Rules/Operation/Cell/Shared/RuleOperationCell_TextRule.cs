using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared
{
    /// <summary>
    /// A cell operation done by one of the text rules; TextRule holds its settings.
    /// </summary>
    public abstract class RuleOperationCell_TextRule<TRule> : RuleOperationCell_Base where TRule : Rule_Base, new()
    {
        public TRule TextRule { get; set; } = new TRule();

        public override object CreateProcessor()
        {
            return new ProcessorOperationCell_TextRule(TextRule.GetProcessor());
        }
    }
}
