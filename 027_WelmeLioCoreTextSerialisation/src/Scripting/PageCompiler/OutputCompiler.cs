/*
 * Base for collecting rendered output as an ordered list of blocks. CreateOutput appends a new
 * block whose ID is its index, so IDs run 0, 1, 2 in creation order. Subclasses create the
 * concrete block and combine the blocks in that order when finalised. Initialise and Finalise both
 * empty the list.
 */
using System.Collections.Generic;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.PageParser;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageCompiler
{
	public abstract class OutputCompiler<TBlockOut> : IOutputCompiler
		where TBlockOut : OutputBlock
	{
		private List<TBlockOut> _blockList = new List<TBlockOut>();

		public OutputCompiler()
		{
		}

		public virtual void Initialise()
		{
			_blockList.Clear();
		}

		public OutputBlock CreateOutput(Block block)
		{
			int     blockID = _blockList.Count;
			TBlockOut 
			        outBlock = CreateBlock(blockID);
			
			_blockList.Add(outBlock);

			return outBlock;
		}

		public virtual void Finalise(bool bSuccessful)
		{
			_blockList.Clear();
		}

		protected IEnumerable<TBlockOut> Blocks ()
		{
			foreach (var block in _blockList)
			{
				yield return block;
			}
		}

		protected abstract TBlockOut CreateBlock (int blockID);
	}
}
