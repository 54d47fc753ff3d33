/*
 * An immutable pair of a starting index and a count, describing a contiguous block; neither value
 * is validated.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Shared {
    public sealed class BlockRef {
        private readonly int _index;
        private readonly int _count;

        public BlockRef(int index, int count) {
            _index = index;
            _count = count;
        }

        public int Index => _index;

        public int Count => _count;
    }
}
