using System;
using System.Collections.Concurrent;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataApp.Shared.Engine.InputStream
{
    /// <summary>
    /// Hands blocks of rows from a reading thread to the thread that stores them.
    /// </summary>
    public class CellPacketQueue
    {
        private readonly ConcurrentQueue<CellPacket> _queue = new ConcurrentQueue<CellPacket>();
        private volatile Exception _receiverError;

        /// <summary>
        /// The columns of the source, set before the first block is pushed.
        /// </summary>
        public ColumnCollection SchemaColumns { get; set; }

        /// <summary>
        /// Blocks waiting to be taken.
        /// </summary>
        public int BlockCount => _queue.Count;

        /// <summary>
        /// Set by the receiving side when it fails, so the reading side can stop.
        /// </summary>
        public Exception ReceiverError
        {
            get => _receiverError;
            set => _receiverError = value;
        }

        public CellPacket CreatePacket(int id, int columnCount, int rowCount)
        {
            return new CellPacket(id, columnCount, rowCount);
        }

        public void PushBlock(CellPacket packet)
        {
            _queue.Enqueue(packet);
        }

        public bool TryPopBlock(out CellPacket packet)
        {
            return _queue.TryDequeue(out packet);
        }
    }
}
