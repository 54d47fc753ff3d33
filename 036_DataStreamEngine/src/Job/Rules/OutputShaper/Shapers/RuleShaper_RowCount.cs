/*
 * Names each row after the block of RowCount rows it falls in, which splits a target into "_1",
 * "_2" and so on. CreateNamer gives a new namer with its own counter, and Initialise sets that
 * counter back to zero. NameRow counts its calls, so it must be called once per row and in row
 * order.
 */
using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    /// <summary>
    /// Splits the output into targets of RowCount rows each, named "_1", "_2" ... after the
    /// target's name.
    /// </summary>
    public class RuleShaper_RowCount : RuleShaper_Base
    {
        private int _rowCount = 1000;

        public int RowCount { get => _rowCount; set => SetAndNotify(ref _rowCount, value); }

        /// <summary>
        /// A RowCount below 1 is taken as 1, which also keeps NameRow from dividing by zero.
        /// </summary>
        public override ITargetNamer CreateNamer() => new NamerRowCount(Math.Max(1, RowCount));

        private class NamerRowCount : ITargetNamer
        {
            private readonly int _rowCount;
            private int _row;

            public NamerRowCount(int rowCount)
            {
                _rowCount = rowCount;
            }

            public void Initialise(RecordTable table, IEnumerable<DataCleanRules> cleaners)
            {
                _row = 0;
            }

            /// <summary>
            /// With 1000, rows 0 to 999 give 0/1000+1 = "_1", and row 1000 gives "_2".
            /// </summary>
            public string NameRow(RecordRow row) => "_" + (_row++ / _rowCount + 1);
        }
    }
}
