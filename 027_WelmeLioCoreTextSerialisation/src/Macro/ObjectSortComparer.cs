/*
 * Compares objects of type T using an ordered list of sort keys, where each key is a named value
 * read through an accessor plus a direction. A new key is inserted at the front and becomes the
 * primary sort, so earlier keys only break ties. Adding the current primary key again flips its
 * direction. MaxCapacity caps the list, and TrimExcess removes the lowest-priority keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Macro
{
	public class ObjectSortComparer<T> : IComparer<T>
	{
		private class _Entry
		{
			public string Name { get; set; }
			public IValueAccessor ValueAccessor { get; set; }
			public bool Ascending { get; set; }
		}

		private readonly IObjectAccessor _objectAccessor = AccessorCache.GetAccessor<T>();
		/// <summary>
		/// Static fields of a generic class are separate for each closed type, so each T gets its
		/// own cache. It is not AutoMapper's cache, though both lock on the same object.
		/// </summary>
		private static ObjectAccessorCache _accessorCache;
		private readonly List<_Entry> _listProperties = new List<_Entry>();
		private int _intMaxCapacity = 3;

		public int MaxCapacity
		{
			get { return _intMaxCapacity; }
			// Clamped to 1..10, so setting 15 stores 10 and setting 0 stores 1.
			set { value = Math.Max(1, value); value = Math.Min(10, value); if (_intMaxCapacity != value) { _intMaxCapacity = value; TrimExcess(); } }
		}

		public static ObjectAccessorCache AccessorCache
		{
			get { lock (typeof(AutoMapper)) { return _accessorCache ?? (_accessorCache = new ObjectAccessorCache()); } }
		}

		public bool AddProperty(string strName)
		{
			// If this is the primary sort then toggle it
			if (_listProperties.Count > 0 && String.Compare(_listProperties[0].Name, strName, StringComparison.OrdinalIgnoreCase) == 0)
			{ _listProperties[0].Ascending = !_listProperties[0].Ascending; return true; }

			// Add as ascending property
			return AddProperty(strName, true);
		}

		public bool AddProperty(string strName, bool bAscending)
		{
			IValueAccessor acceFound = _objectAccessor.GetAccessor(strName);
			if (acceFound != null)
			{
				RemoveProperty(strName);
				// Inserting at index 0 makes this key the primary one. With capacity 3 and keys
				// [A,B,C], adding D gives [D,A,B].
				_listProperties.Insert(0, new _Entry { Name = strName, ValueAccessor = acceFound, Ascending = bAscending });
				TrimExcess();
				return true;
			}
			return false;
		}

		public void RemoveProperty(string strName)
		{
			// The index only moves on when nothing is removed, so matches that sit next to each
			// other are all removed.
			for (int intIndex = 0; intIndex < _listProperties.Count;)
			{
				if (String.Compare(_listProperties[intIndex].Name, strName, StringComparison.OrdinalIgnoreCase) == 0)
					_listProperties.RemoveAt(intIndex);
				else
					intIndex++;
			}
		}

		public bool? GetPropertyDirection(string strName)
		{
			for (int intIndex = 0; intIndex < _listProperties.Count; intIndex++)
			{
				if (String.Compare(_listProperties[intIndex].Name, strName, StringComparison.OrdinalIgnoreCase) == 0)
					return _listProperties[intIndex].Ascending;
			}
			// Null means the name is not a sort key; true means ascending.
			return null;
		}

		public void Clear()
		{
			_listProperties.Clear();
		}

		public int Compare(T x, T y)
		{
			for (int intIndex = 0; intIndex < _listProperties.Count; intIndex++)
			{
				_Entry propertyEntry = _listProperties[intIndex];

				object objLeftValue = propertyEntry.ValueAccessor.GetValue(x);
				object objRightValue = propertyEntry.ValueAccessor.GetValue(y);
				// Comparer.Default orders null before any non-null value and needs the values to
				// be IComparable.
				int intOrder = Comparer.Default.Compare(objLeftValue, objRightValue);
				if (intOrder != 0)
				{
					if (!propertyEntry.Ascending) return intOrder * -1;
					return intOrder;
				}
			}
			return 0;
		}

		public void TrimExcess()
		{
			while (_listProperties.Count > _intMaxCapacity)
				_listProperties.RemoveAt(_listProperties.Count - 1);
		}
	}
}
