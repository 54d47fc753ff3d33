/*
 * Reformats a cell value with a .NET format string. The value is read first as a decimal and
 * otherwise as a date, both in the current culture.
 */
using System;
using System.Globalization;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors
{
    public class ProcessorOperationCell_TextFormat : ProcessorOperationCell_Base
    {
        private readonly string _format;

        public ProcessorOperationCell_TextFormat(string format)
        {
            _format = format;
        }

        /// <summary>
        /// A value that is neither a number nor a date, or a format that fails, is left as it is.
        /// </summary>
        public override string ProcessValue(ProcessorContextDirect processorContext, IColumnEx column, ITextRow row, string value)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(_format))
                return value;
            try
            {
                // NumberStyles.Any also accepts currency symbols, group separators and
                // parentheses. A value that reads as a number is never tried as a date. Example:
                // "N2" on "1234.5" gives "1,234.50" in a culture that uses "." for decimals and
                // "," for groups.
                if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal number))
                    return number.ToString(_format, CultureInfo.CurrentCulture);
                if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date))
                    return date.ToString(_format, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
            }
            return value;
        }
    }
}
