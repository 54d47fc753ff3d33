using System.Text.RegularExpressions;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared
{
    public abstract class ProcessorOperationCell_Base
    {
        /// <summary>
        /// Returns the new value of the cell.
        /// </summary>
        public abstract string ProcessValue(ProcessorContextDirect processorContext, IColumnEx column, ITextRow row, string value);

        /// <summary>
        /// The expression that finds the text the operation works on; null when it has none.
        /// </summary>
        public virtual Regex GetMatchExpression() => null;

        /// <summary>
        /// True when the operation finds what it works on in the value; null when it can only
        /// tell by processing the value.
        /// </summary>
        public virtual bool? IsMatch(string value) => null;
    }
}
