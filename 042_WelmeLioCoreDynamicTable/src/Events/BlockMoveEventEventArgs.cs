
namespace WelmeLio.Core.DynamicTable.Events
{
    /// <summary>
    /// Defines the aguments to communicate the move of a block of entries
    /// </summary>
    public class BlockMoveEventEventArgs
    {
        private readonly BlockMoveEventType _ctChange;
        private readonly int _startIndex;
        private readonly int _count;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockMoveEventEventArgs"/> class.
        /// </summary>
        /// <param name="ctChange">The CT change.</param>
        /// <param name="startIndex">The n start.</param>
        /// <param name="count">The n count.</param>
        public BlockMoveEventEventArgs(BlockMoveEventType ctChange, int startIndex, int count)
        {
            // Start and count are stored as given, with no range check.
            _ctChange = ctChange;
            _startIndex = startIndex;
            _count = count;
        }

        /// <summary>
        /// Gets the change type
        /// </summary>
        /// <value>The type of the change.</value>
        public BlockMoveEventType Change
        {
            get { return _ctChange; }
        }

        /// <summary>
        /// Gets the start index
        /// </summary>
        /// <value>The n start.</value>
        public int StartIndex
        {
            get { return _startIndex; }
        }

        /// <summary>
        /// Gets the number of entries moved
        /// </summary>
        /// <value>The n count.</value>
        public int Count
        {
            get { return _count; }
        }
    }
}
