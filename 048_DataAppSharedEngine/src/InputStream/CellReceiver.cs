using System;
using System.Diagnostics;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataApp.Shared.Engine.InputStream
{
    /// <summary>
    /// Moves the rows a loader pushes into a CellPacketQueue into a table, a time slice at a
    /// time. Refresh empties the table before the first rows; Append adds to it.
    /// </summary>
    public class CellReceiver
    {
        public enum Mode
        {
            Append,
            Refresh
        }

        private readonly Table _table;
        private readonly Mode _addMode;
        private bool _started;

        public CellReceiver(Table table, Mode addMode)
        {
            _table = table;
            _addMode = addMode;
        }

        public Mode AddMode => _addMode;

        /// <summary>
        /// Takes packets until the queue is empty or the time (when given) is used; true when
        /// packets are left.
        /// </summary>
        public bool ProcessQueue(CellPacketQueue queue, TimeSpan? timeLimit)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (queue.TryPopBlock(out CellPacket packet))
            {
                Start(queue);
                foreach (string[] cells in packet.Rows())
                {
                    Row row = _table.CreateRow();
                    _table.Rows.Add(row);
                    for (int intCell = 0; intCell < cells.Length; intCell++)
                    {
                        while (intCell >= _table.Columns.Count)
                            _table.Columns.AddNextName("Column");
                        _table[_table.Rows.Count - 1, intCell] = cells[intCell];
                    }
                }

                if (timeLimit.HasValue && watch.Elapsed >= timeLimit.Value)
                    return queue.BlockCount > 0;
            }
            return false;
        }

        private void Start(CellPacketQueue queue)
        {
            if (_started)
                return;
            _started = true;
            if (_addMode == Mode.Refresh)
                _table.Clear();
            if (_table.Columns.Count == 0 && queue.SchemaColumns != null)
                _table.Columns.AddCopy(queue.SchemaColumns);
        }
    }
}
