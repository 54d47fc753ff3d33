/*
 * Replaces cell values using a list of find and replace items, with case sensitivity fixed at
 * construction. The items are either matched against the whole trimmed value, or used to replace
 * every occurrence of each Find inside the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors
{
    /// <summary>
    /// Whole-value lookups (fill) or text replacements, in the order of the items.
    /// </summary>
    public class ProcessorOperationCell_Lookup : ProcessorOperationCell_Base
    {
        private readonly List<LookupItem> _items;
        private readonly StringComparison _comparison;
        private readonly bool _wholeValue;

        public ProcessorOperationCell_Lookup(IEnumerable<LookupItem> items, bool matchCase, bool wholeValue)
        {
            // Items with an empty Find are dropped, because an empty string would be found at
            // every position.
            _items = items.Where(item => !string.IsNullOrEmpty(item.Find)).ToList();
            _comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            _wholeValue = wholeValue;
        }

        public override string ProcessValue(ProcessorContextDirect processorContext, IColumnEx column, ITextRow row, string value)
        {
            if (value == null)
                return value;
            if (_wholeValue)
            {
                // The first item whose Find equals the trimmed value wins, and its Replace is
                // returned as is. With no match, the untrimmed value is kept.
                LookupItem item = _items.FirstOrDefault(lookup => string.Equals(lookup.Find, value.Trim(), _comparison));
                return item == null ? value : item.Replace;
            }
            // Items run in order, each on the result of the ones before it.
            foreach (LookupItem item in _items)
            {
                int position = value.IndexOf(item.Find, _comparison);
                while (position >= 0)
                {
                    value = value.Substring(0, position) + item.Replace + value.Substring(position + item.Find.Length);
                    // The search resumes after the inserted text, so a Replace that contains Find
                    // is not replaced again. Find "a" with Replace "aa" turns "ab" into "aab" and
                    // stops.
                    position = value.IndexOf(item.Find, position + item.Replace.Length, _comparison);
                }
            }
            return value;
        }
    }
}
