/*
 * Cell operation whose only setting is which URL part to keep; that setting is handed to the
 * URL-splitting processor.
 */
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    /// <summary>
    /// Keeps one part of a URL.
    /// </summary>
    public class RuleOperationCell_SplitURL : RuleOperationCell_Base
    {
        public enum URLPart
        {
            Scheme,
            Host,
            Port,
            Path,
            Query,
            Fragment
        }

        /// <summary>
        /// Host is used unless another part is set.
        /// </summary>
        public URLPart Part { get; set; } = URLPart.Host;

        public override object CreateProcessor() => new ProcessorOperationCell_SplitURL(Part);
    }
}
