using System;

namespace DataApp.Shared.Engine.InputStream
{
    /// <summary>
    /// A block of rows read from a source. Store holds each row as its cell count followed by its
    /// cells, so a row of n cells takes n + 1 slots.
    /// </summary>
    public class CellPacket
    {
        private object[] _store;

        public CellPacket(int id, int columnCount, int rowCount)
        {
            ID = id;
            _store = new object[(columnCount + 1) * rowCount];
        }

        public int ID { get; }

        public object[] Store => _store;

        /// <summary>
        /// Grows the store to hold at least size slots.
        /// </summary>
        public void CheckSize(int size)
        {
            if (size > _store.Length)
            {
                Array.Resize(ref _store, Math.Max(size, _store.Length * 2));
            }
        }

        /// <summary>
        /// Cuts the store down to its first rowCount rows.
        /// </summary>
        public void Trim(int rowCount)
        {
            int position = 0;
            for (int row = 0; row < rowCount && position < _store.Length; row++)
            {
                position += (int)_store[position] + 1;
            }

            Array.Resize(ref _store, Math.Min(position, _store.Length));
        }

        /// <summary>
        /// The rows of the block, each as its cells.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string[]> Rows()
        {
            int position = 0;
            while (position < _store.Length && _store[position] is int cellCount)
            {
                string[] cells = new string[cellCount];
                Array.Copy(_store, position + 1, cells, 0, cellCount);
                position += cellCount + 1;
                yield return cells;
            }
        }
    }
}
