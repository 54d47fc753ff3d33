/*
 * Answers whether a block tree holds a repeat block. IsRepeat reads the cached flag of a
 * BlockContainer, and ContainsRepeat walks child containers depth-first and stops at the first
 * BlockRepeat it finds.
 */
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.PageParser;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Extensions
{
	public static class BlockContainerExtensions
	{
		public static bool IsRepeat(this Block block)
		{
			if (block is BlockContainer)
			{
				var blockContainer = (BlockContainer)block;
				if (blockContainer.IsRepeat)
				{
					return true;
				}
			}
			return false;
		}

		public static bool ContainsRepeat(this IBlockContainer blockContainer)
		{
			if (blockContainer is BlockRepeat)
			{
				return true;
			}
			
			foreach (var block in blockContainer.Children())
			{
				// Children that are not containers, such as text or token blocks, become null here
				// and are skipped; the parameter is reused as the loop variable.
				blockContainer = block as BlockContainer;
				if ((blockContainer != null) && (blockContainer.ContainsRepeat()))
				{
					return true;
				}
			}

			return false;
		}
	}
}
