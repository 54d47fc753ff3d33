/*
 * Renders its children once per item of an enumerable resolved from a property path. While looping
 * it adds itself and the current item, under a scope name, to the resolver. It exposes a 1-based
 * Position and the item Count, and removes both entries afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Extensions;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser
{
	public class BlockLoop : BlockContainer
	{
		// Privates
		private readonly string _strEnumProperty = string.Empty;
		private readonly bool   _removePlural    = false;
		private int            _intPosition    = 0;
		private int            _intCount       = 0;

		public BlockLoop(IBlockContainer bcParent, string strEnumProperty, bool removePlural)
			: base(bcParent)
		{
			_strEnumProperty = strEnumProperty;
			_removePlural    = removePlural;
		}

		// Props
		public int Position
		{
			get { return _intPosition; }
		}
		public int Count
		{
			get { return _intCount; }
		}

		// Override - loop through source items then call all child renderings.
		public override void Render (TokenResolverBatch tokenResolver, StringBuilder sbOutput)
		{
			// A value that is not IEnumerable becomes null here and renders nothing.
			var enumerableSource         = tokenResolver.ResolveTokenValue(_strEnumProperty) as IEnumerable;
			List<object> itemList        = null;

			if (!CollectItems(enumerableSource, out itemList))
			{
				return;
			}
			
			// The scope name is derived from the property path, with removePlural passed on.
			var strScopeName             = base.GetLoopScopeName(_strEnumProperty, _removePlural);
			
			_intPosition = 1;
			// The block itself is a resolver source for the duration of the loop.
			tokenResolver.Add(this);
			foreach (var objItem in itemList)
			{
				// Each iteration adds the item under the scope name; three items render the
				// children with Position 1, 2 and 3.
				tokenResolver.Add(strScopeName, objItem);

				RenderChildren(tokenResolver, sbOutput);

				_intPosition++;
			}

			tokenResolver.Remove(strScopeName);
			tokenResolver.Remove(this);
			// Position reads 0 outside a render.
			_intPosition = 0;
		}

		private bool CollectItems(IEnumerable itemSource, out List<object> items)
		{
			items = null;
			_intCount         = 0;

			// Strings are enumerable but are treated as single values, so they never loop.
			if ((itemSource == null) ||
				(itemSource as string != null))
			{
				return false;
			}

			// Items are copied first so Count is set before the first child renders.
			items = new List<object>();
			foreach (var item in itemSource)
			{
				items.Add(item);
			}
			
			_intCount = items.Count();
			
			return (_intCount > 0);
		}
	}
}
