using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    /// <summary>
    /// Adds the text of an expression to the end of the cell; {Column Name} in the expression is
    /// that column's value in the same row.
    /// </summary>
    public class RuleOperationCell_TextAddExpression : RuleOperationCell_Base
    {
        public string Expression { get; set; } = string.Empty;

        public override object CreateProcessor() => new ProcessorOperationCell_TextAddExpression(Expression);
    }
}
