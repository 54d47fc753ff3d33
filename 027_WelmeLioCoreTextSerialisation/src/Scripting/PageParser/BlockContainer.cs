using System.Collections.Generic;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Extensions;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser
{
	/// <summary>
	/// Base class for blocks that hold children. Children keep the order in which they were added,
	/// and that order is the render order.
	/// </summary>
	public abstract class BlockContainer : Block, IBlockContainer
	{
		//  Privates 
		private readonly List<Block> _lstBlocks = new List<Block>();
		private bool? _isRepeat;

		public bool IsRepeat
		{
			get
			{
				if (!_isRepeat.HasValue)
				{
					// The result is cached the first time it is read. Children added after that
					// point do not change it.
					_isRepeat = this.ContainsRepeat();
				}
				return _isRepeat.Value;
			}
		}

		// C'tor
		public BlockContainer(IBlockContainer bcParent)
			: base(bcParent)
		{
		}

		// Override - override to add child rendering control gets here first then children - set variables here if required.
		public override void BeginRender(TokenResolverBatch tokenResolver, StringBuilder sbOutput)
		{
			// Invoke BeginRender for all children block.
			foreach (var block in _lstBlocks)
			{
				// Each child sees BeginRender and EndRender once, whether or not Render is later
				// skipped for it.
				block.BeginRender(tokenResolver, sbOutput);
			}
		}
		public override void EndRender(TokenResolverBatch tokenResolver, StringBuilder sbOutput)
		{
			// Invoke EndRender for all children block.
			foreach (var block in _lstBlocks)
			{
				block.EndRender(tokenResolver, sbOutput);
			}
		}

		// Publics - notify this block of child block add.
		public void Add(Block blockAdd)
		{
			_lstBlocks.Add(blockAdd);
		}

		// Publics - interate childeren
		public IEnumerable<Block> Children()
		{
			foreach (Block block in _lstBlocks)
			{
				yield return block;
			}
		}

		// Privates - called to interate children to request output.
		protected void RenderChildren(TokenResolverBatch tokenResolver, StringBuilder sbOutput)
		{
			foreach (Block block in _lstBlocks)
			{
				block.Render(tokenResolver, sbOutput);
			}
		}
	}
}
