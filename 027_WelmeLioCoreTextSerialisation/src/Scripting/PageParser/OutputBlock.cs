using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser {
    /// <summary>
    ///     Base implementation for any class that represnets an output block.
    /// </summary>
    public class OutputBlock {
        private readonly int _intBlockID;
        /// <summary>
        /// One buffer per block, created with the block and never replaced; only its contents
        /// change.
        /// </summary>
        private readonly StringBuilder _textBuffer = new StringBuilder();

        /// <summary>
        ///     Initialises a new instance of the <see cref="OutputBlock" /> class.
        /// </summary>
        /// <param name="intBlockID">Identifier of the block.</param>
        public OutputBlock(int intBlockID) {
            _intBlockID = intBlockID;
        }

        /// <summary>
        ///     Gets the unique identifier of the block.
        /// </summary>
        public int BlockID {
            get { return _intBlockID; }
        }

        /// <summary>
        ///     Gets the string buffer used to reduce memory allocation. Used for convenience by subclasses.
        /// </summary>
        public StringBuilder TextBuffer {
            get { return _textBuffer; }
        }

        /// <inheritdoc />
        public virtual void Flush() {
            // Setting Length to zero empties the buffer but keeps its allocated capacity for
            // reuse.
            _textBuffer.Length = 0;
        }
    }
}
