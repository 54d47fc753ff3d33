/*
 * Hands out and tracks output blocks for one compile pass: CreateOutput has the subclass build
 * each block and keeps it in creation order, and subclasses read them back through Blocks.
 * Initialise and Finalise both empty the list.
 */
using System.Collections.Generic;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.PageParser;

namespace WelmeLio.Core.Text.Serialisation.Scripting {
    /// <inheritdoc />
    public abstract class OutputCompiler<TBlockOut> : IOutputCompiler where TBlockOut : OutputBlock {
        protected abstract TBlockOut CreateBlock(int blockID);

        private readonly List<TBlockOut> _blockList = new List<TBlockOut>();

        /// <summary>
        ///     Initialises a new instance of the <see cref="OutputCompiler" /> class.
        /// </summary>
        public OutputCompiler() {
        }

        /// <inheritdoc />
        public virtual void Initialise() {
            _blockList.Clear();
        }

        /// <inheritdoc />
        public OutputBlock CreateOutput(Block block) {
            // The ID is the count before adding, so blocks are numbered 0, 1, 2 in creation order,
            // restarting at 0 after each clear.
            int blockID = _blockList.Count;
            TBlockOut newBlock = CreateBlock(blockID);
            _blockList.Add(newBlock);

            return newBlock;
        }

        /// <inheritdoc />
        public virtual void Finalise(bool bSuccessful) {
            _blockList.Clear();
        }

        /// <summary>
        /// Lazy iterator over the live list, so creating a block while enumerating makes the List
        /// throw.
        /// </summary>
        protected IEnumerable<TBlockOut> Blocks() {
            foreach (TBlockOut b in _blockList) {
                yield return b;
            }
        }
    }
}
