/*
 * Adapts a rule engine text processor to the cell operation contract, passing the processor
 * context along with each value.
 */
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors
{
    /// <summary>
    /// Runs a rule engine text processor on the cell value; a null value stays null.
    /// </summary>
    public class ProcessorOperationCell_TextRule : ProcessorOperationCell_Base
    {
        private readonly Processor_Base _textProcessor;

        public ProcessorOperationCell_TextRule(Processor_Base textProcessor)
        {
            _textProcessor = textProcessor;
        }

        public override string ProcessValue(ProcessorContextDirect processorContext, IColumnEx column, ITextRow row, string value)
        {
            // With no processor, the value passes through unchanged.
            if (value == null || _textProcessor == null)
                return value;

            return _textProcessor.ProcessString(processorContext, value);
        }

        /// <summary>
        /// Returns null, meaning the value must be processed to tell, when there is no processor or
        /// it does not support matching. Otherwise a null value is tested as the empty string.
        /// </summary>
        public override bool? IsMatch(string value)
        {
            if (_textProcessor == null || !_textProcessor.SupportsMatch())
                return null;

            return _textProcessor.IsMatch(value ?? string.Empty);
        }
    }
}
