/*
 * Leaf block that resolves its token name at render time and appends the value's string form; a
 * null result writes nothing, so a missing value leaves no placeholder.
 */
using System.Linq;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser
{
	public class BlockToken : Block
	{
		// Privates
		private readonly string _strTokenName = string.Empty;
		
		public BlockToken (IBlockContainer bcParent, string strTokenName)
			: base(bcParent)
		{
			_strTokenName = strTokenName;			
		}

		// Override - search resolver object sources for token.
		public override void Render(TokenResolverBatch tokenResolver, StringBuilder sbOutput)
		{
			object objFound = tokenResolver.ResolveTokenValue(_strTokenName);

			if (objFound != null)
			{
				sbOutput.Append(objFound);
			}
		}
	}
}
