/*
 * Appends text built from an expression to the cell value. Each {Name} token in the expression is
 * replaced by the current row's value in the column of that name.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors
{
    public class ProcessorOperationCell_TextAddExpression : ProcessorOperationCell_Base
    {
        /// <summary>
        /// A token is a name inside a single pair of braces, with no brace inside the name.
        /// </summary>
        private static readonly Regex s_token = new Regex(@"\{(?<name>[^{}]+)\}", RegexOptions.Compiled);
        private readonly string _expression;

        public ProcessorOperationCell_TextAddExpression(string expression)
        {
            _expression = expression ?? string.Empty;
        }

        /// <summary>
        /// A name that is no column of the table stays as written.
        /// </summary>
        public override string ProcessValue(ProcessorContextDirect processorContext, IColumnEx column, ITextRow row, string value)
        {
            var columns = processorContext.ViewSource?.Columns;
            string text = s_token.Replace(_expression, match =>
            {
                // Names are matched against the columns of the context's view source without
                // regard to case. With no view source, every token stays as written.
                var source = columns?.FirstOrDefault(col => string.Equals(col.Name, match.Groups["name"].Value, System.StringComparison.OrdinalIgnoreCase));
                // Example: with expression " ({City})" and City holding "Lyon", the value "Paris"
                // becomes "Paris (Lyon)". A null cell in City inserts nothing.
                return source == null ? match.Value : row[source] ?? string.Empty;
            });
            return (value ?? string.Empty) + text;
        }
    }
}
