/*
 * Replaces a cell value with one part of the absolute URL it holds; which part is fixed when the
 * processor is made.
 */
using System;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors
{
    public class ProcessorOperationCell_SplitURL : ProcessorOperationCell_Base
    {
        private readonly RuleOperationCell_SplitURL.URLPart _part;

        public ProcessorOperationCell_SplitURL(RuleOperationCell_SplitURL.URLPart part)
        {
            _part = part;
        }

        /// <summary>
        /// A value that is no absolute URL is left as it is.
        /// </summary>
        public override string ProcessValue(ProcessorContextDirect processorContext, IColumnEx column, ITextRow row, string value)
        {
            // The value is trimmed before parsing. A null value fails to parse and is returned as
            // null.
            if (!Uri.TryCreate(value?.Trim(), UriKind.Absolute, out Uri uri))
                return value;
            switch (_part)
            {
                case RuleOperationCell_SplitURL.URLPart.Scheme: return uri.Scheme;
                // Uri.Port gives the scheme's default port when the URL names none, so an https
                // URL with no port yields "443".
                case RuleOperationCell_SplitURL.URLPart.Port: return uri.Port.ToString();
                case RuleOperationCell_SplitURL.URLPart.Path: return uri.AbsolutePath;
                // The leading "?" and "#" are removed, so an empty query or fragment gives an
                // empty string.
                case RuleOperationCell_SplitURL.URLPart.Query: return uri.Query.TrimStart('?');
                case RuleOperationCell_SplitURL.URLPart.Fragment: return uri.Fragment.TrimStart('#');
                // Host is the default, used both for the Host part and for any other enum value.
                default: return uri.Host;
            }
        }
    }
}
