/*
 * Root of the block tree: it has no parent and renders its children in order with no condition or
 * scope of its own.
 */
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser
{
	public class BlockDocument : BlockContainer
	{
		// C'tor
		public BlockDocument ()
			: base(null)
		{
		}
		
		#region Overrides
		
		// Override - just control call to children rendering.
		public override void Render(TokenResolverBatch tokenResolver, StringBuilder sbOutput)
		{
			RenderChildren(tokenResolver, sbOutput);
		}
		
		#endregion
	}
}
