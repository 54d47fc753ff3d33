using System;
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.Engine.Types;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    /// <summary>
    /// Splits the output by the value of a column (the first that a cleaner's column selector
    /// matches): one target per value, or per part of the value (FieldPart: the first or last
    /// Length characters), named "_" and the value after the target's name. Without the column
    /// every row stays in the target.
    /// </summary>
    public class RuleShaper_ColumnValue : RuleShaper_Base
    {
        private Guid _selectorID = Guid.Empty;
        private SecondaryFieldTypes _fieldPart = SecondaryFieldTypes.Full;
        private int _length = 1;

        public Guid SelectorID { get => _selectorID; set => SetAndNotify(ref _selectorID, value); }

        public SecondaryFieldTypes FieldPart { get => _fieldPart; set => SetAndNotify(ref _fieldPart, value); }

        /// <summary>
        /// The characters taken for a part of the value.
        /// </summary>
        public int Length { get => _length; set => SetAndNotify(ref _length, value); }

        public override ITargetNamer CreateNamer() => new NamerColumnValue(SelectorID, FieldPart, Math.Max(0, Length));

        private class NamerColumnValue : ITargetNamer
        {
            private readonly Guid _selectorID;
            private readonly SecondaryFieldTypes _fieldPart;
            private readonly int _length;
            private DataColumn _column;

            public NamerColumnValue(Guid selectorID, SecondaryFieldTypes fieldPart, int length)
            {
                _selectorID = selectorID;
                _fieldPart = fieldPart;
                _length = length;
            }

            public void Initialise(RecordTable table, IEnumerable<DataCleanRules> cleaners)
            {
                ProcessorContextDirect context = new ProcessorContextDirect { ViewSource = table };
                ProcessorSelectionColumn_Base selector = cleaners.SelectMany(cleaner => cleaner.ColumnSelectors).FirstOrDefault(rule => rule.ID == _selectorID)?.CreateProcessor() as ProcessorSelectionColumn_Base;
                _column = selector == null ? null : table.Columns.Cast<DataColumn>().FirstOrDefault(column => selector.IsColumnMatch(context, column));
            }

            public string NameRow(RecordRow row)
            {
                if (_column == null)
                    return string.Empty;

                string value = row[_column] ?? string.Empty;
                switch (_fieldPart)
                {
                    case SecondaryFieldTypes.Start:
                        value = value.Substring(0, Math.Min(_length, value.Length));
                        break;
                    case SecondaryFieldTypes.End:
                        value = value.Substring(value.Length - Math.Min(_length, value.Length));
                        break;
                }
                return "_" + value;
            }
        }
    }
}
