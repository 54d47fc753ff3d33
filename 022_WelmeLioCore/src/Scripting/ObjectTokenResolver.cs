/*
 * Resolves a token name against a list of source objects, trying them in the order they were added
 * and returning the first non-null value. Add registers each object's runtime type with the shared
 * ObjectAccessorCollection before listing the object; ResolveTokenValue then fetches the accessor
 * by type through the indexer. Remove and Clear only drop objects from the list and do not touch
 * the accessors.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Interfaces;

namespace WelmeLio.Core.Scripting
{
	//----------------------------------------------------------
	//----------------------------------------------------------
	public class ObjectTokenResolver : ITokenResolver
	{
		//----------------------------------------------------------
		//----------------------------------------------------------
		readonly ObjectAccessorCollection _epProcessor = new ObjectAccessorCollection();
		readonly List<Object> _lstObjectSources = new List<object>();
		//----------------------------------------------------------
		//----------------------------------------------------------
		public ObjectTokenResolver()
		{
		}
		//----------------------------------------------------------
		//----------------------------------------------------------
		public ObjectTokenResolver (Object objSource, Boolean bPropertiesOnly)
		{
			this.Add (objSource, bPropertiesOnly);
		}
		//----------------------------------------------------------
		//----------------------------------------------------------
		public void Add(Object objSource, Boolean bPropertiesOnly)
		{
			// Contains compares with Equals, so a source equal to one already listed is skipped
			// and its bPropertiesOnly is not applied. A null source throws at GetType.
			if (_lstObjectSources.Contains (objSource) == false)
			{
				_epProcessor.GetAccessor (objSource.GetType(), bPropertiesOnly);
				_lstObjectSources.Add(objSource);
			}
		}
		//----------------------------------------------------------
		//----------------------------------------------------------
		public void Remove (Object objSource)
		{
			_lstObjectSources.Remove (objSource);
		}
		//----------------------------------------------------------
		//----------------------------------------------------------
		public void Clear()
		{
			_lstObjectSources.Clear();
		}
		//----------------------------------------------------------
		//----------------------------------------------------------
		public Object ResolveTokenValue (String strName)
		{
			foreach (Object objEach in _lstObjectSources)
			{
				ObjectAccessor accessor = _epProcessor[objEach.GetType()];
				// Passing false makes an unknown name yield null, which moves the search on to the
				// next source. A member whose value is null is treated the same way.
				Object objDest = accessor.Resolve (objEach, strName, false);
				if (objDest != null)
					return (objDest);
			}
			// Returns null when no source gives a non-null value, including when none is
			// registered.
			return (null);
		}
	}
}
