/*
 * Renders its children once per render call for a single resolved value, adding itself and that
 * value under a scope name to the resolver for the duration. Unlike BlockLoop it does not
 * enumerate. Position starts at 1, grows by one after each render and is never reset, so it reads
 * n during the nth render.
 */
using System.Collections.Generic;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser
{
	public class BlockRepeat : BlockContainer
	{
		// Privates
		private readonly string _strEnumProperty  = string.Empty;
		private readonly bool   _removePlural     = false;
		private int			    _intPosition      = 0;

		public BlockRepeat(IBlockContainer bcParent, string strEnumProperty, bool removePlural)
			: base(bcParent)
		{
			_strEnumProperty = strEnumProperty;
			_removePlural    = removePlural;
			_intPosition     = 1;
		}

		// Props
		public int Position
		{
			get { return _intPosition; }
		}

		// Override - loop through source items then call all child renderings.
		public override void Render (TokenResolverBatch tokenResolver, StringBuilder sbOutput)
		{
			// A null value is still added and the children still render.
			var objItem                  = tokenResolver.ResolveTokenValue(_strEnumProperty);
			var strScopeName             = base.GetLoopScopeName(_strEnumProperty, _removePlural);
			
			tokenResolver.Add(this);
			tokenResolver.Add(strScopeName, objItem);
			
			RenderChildren(tokenResolver, sbOutput);

			_intPosition++;
			
			tokenResolver.Remove(strScopeName);
			tokenResolver.Remove(this);
		}
	}
}
