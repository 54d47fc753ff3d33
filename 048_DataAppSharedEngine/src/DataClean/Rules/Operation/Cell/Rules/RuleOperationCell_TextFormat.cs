using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    /// <summary>
    /// Rewrites numbers and dates in a format ("N2", "yyyy-MM-dd" ...).
    /// </summary>
    public class RuleOperationCell_TextFormat : RuleOperationCell_Base
    {
        public string Format { get; set; } = string.Empty;

        public override object CreateProcessor() => new ProcessorOperationCell_TextFormat(Format);
    }
}
