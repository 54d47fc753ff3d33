/*
 * Keeps a set of attribute types and hands out a list snapshot for enumeration. The snapshot is
 * built on the first enumeration after a change and is dropped, not edited, whenever the set
 * changes, so an enumerator already running keeps walking the old list. Every change that alters
 * the set also clears the accessors in the shared ObjectAccessorCache after the lock is released,
 * so accessors are rebuilt against the new set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Text.SerialObject.Accessor
{
	public class AttributeIgnoreCollection : IEnumerable<Type>
	{
		private readonly object _syncLock = new object();
		private readonly HashSet<Type> _hsAttributes = new HashSet<Type>();
		private readonly ObjectAccessorCache _accessorCache;
		/// <summary>
		/// Null until the next enumeration after a change, which rebuilds it from the set.
		/// </summary>
		private List<Type> _lsTypes;

		internal AttributeIgnoreCollection(ObjectAccessorCache accessorCache)
		{
			_accessorCache = accessorCache;
		}

		public IEnumerator<Type> GetEnumerator()
		{
			List<Type> lsTypes;
			lock (_syncLock)
			{
				if (_lsTypes == null)
				{
					_lsTypes = _hsAttributes.ToList();
				}
				lsTypes = _lsTypes;
			}
			return lsTypes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			List<Type> lsTypes;
			lock (_syncLock)
			{
				if (_lsTypes == null)
				{
					_lsTypes = _hsAttributes.ToList();
				}
				lsTypes = _lsTypes;
			}
			return lsTypes.GetEnumerator();
		}

		/// <summary>
		/// Returns false for a type that does not derive from Attribute or is already present; the
		/// set and the cache's accessors are then left as they are.
		/// </summary>
		public bool AddAttribute(Type typObject)
		{
			bool blnChanged = false;
			lock (_syncLock)
			{
				if (typeof(Attribute).IsAssignableFrom(typObject) && _hsAttributes.Add(typObject))
				{
					_lsTypes = null;
					blnChanged = true;
				}
			}
			if (blnChanged)
			{
				_accessorCache.ClearAccessors();
			}
			return blnChanged;
		}

		public bool RemoveAttribute(Type typObject)
		{
			bool blnChanged = false;
			lock (_syncLock)
			{
				if (_hsAttributes.Remove(typObject))
				{
					_lsTypes = null;
					blnChanged = true;
				}
			}
			if (blnChanged)
			{
				_accessorCache.ClearAccessors();
			}
			return blnChanged;
		}

		public bool HasAttribute(Type typObject)
		{
			lock (_syncLock)
			{
				return _hsAttributes.Contains(typObject);
			}
		}

		public void Clear()
		{
			bool blnChanged = false;
			lock (_syncLock)
			{
				// Read before the set is emptied, so clearing an empty collection leaves the
				// cached accessors in place.
				blnChanged = (_hsAttributes.Count > 0);
				_hsAttributes.Clear();
				_lsTypes = null;
			}
			if (blnChanged)
			{
				_accessorCache.ClearAccessors();
			}
		}
	}
}
