/*
 * Carries the kind of block move, the first index it affects and how many items it covers, all
 * fixed at construction.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    public class BlockMoveEventEventArgs
    {
        private readonly BlockMoveEventType _ctChange;
        private readonly int _startIndex;
        private readonly int _count;

        public BlockMoveEventEventArgs(BlockMoveEventType ctChange, int startIndex, int count)
        {
            _ctChange = ctChange;
            _startIndex = startIndex;
            _count = count;
        }

        public BlockMoveEventType Change
        {
            get { return _ctChange; }
        }

        public int StartIndex
        {
            get { return _startIndex; }
        }

        public int Count
        {
            get { return _count; }
        }
    }
}
