/*
 * Orders instances of T by a short list of named members, newest key first. The key added last is
 * the primary sort, and older keys break ties. The list holds at most MaxCapacity entries (default
 * 3, range 1 to 10), and adding a key beyond that pushes the oldest one off the end. For example,
 * with capacity 3, adding A, B, C and D leaves D, C, B. Member accessors come from a static
 * ObjectAccessorCache created on first use.
 */
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Text.SerialObject.Macro
{
	public class ObjectSortComparer<T> : IComparer<T>
	{
		private class _Entry
		{
			public string Name { get; set; }
			public IValueAccessor ValueAccessor { get; set; }
			public bool Ascending { get; set; }
		}

		private readonly IObjectAccessor _objectAccessor;
		private static ObjectAccessorCache _accessorCache;
		private readonly List<_Entry> _listProperties
			= new List<_Entry>();
		private int _intMaxCapacity = 3;

		public ObjectSortComparer()
		{
			_objectAccessor = AccessorCache.GetAccessor<T>();
		}

		public int MaxCapacity
		{
			get
			{
				return _intMaxCapacity;
			}
			set
			{
				// Clamps the value, so 0 becomes 1 and 25 becomes 10. Lowering it trims the oldest
				// keys at once.
				value = Math.Max(1, value);
				value = Math.Min(10, value);
				if (_intMaxCapacity != value)
				{
					_intMaxCapacity = value;
					TrimExcess();
				}
			}
		}

		public static ObjectAccessorCache AccessorCache
		{
			get
			{
				lock (typeof(AutoMapper))
				{
					if(_accessorCache == null)
					{
						_accessorCache = new ObjectAccessorCache();
					}
					return _accessorCache;
				}
			}
		}

		/// <summary>
		/// Naming the current primary key again, in any case, flips its direction instead of
		/// re-adding it. Any other name is moved to the front as ascending.
		/// </summary>
		public bool AddProperty(string strName)
		{
			if((_listProperties.Count > 0) && (String.Compare(_listProperties[0].Name, strName, StringComparison.OrdinalIgnoreCase) == 0))
			{
				_listProperties[0].Ascending = !_listProperties[0].Ascending;
				return true;
			}
			return AddProperty(strName, true);
		}

		public bool AddProperty(string strName, bool bAscending)
		{
			// An unknown name returns false before anything is removed, so the list stays
			// unchanged.
			var valAccess = _objectAccessor.GetAccessor(strName);
			if (valAccess != null)
			{
				RemoveProperty(strName);
				_listProperties.Insert(0, new _Entry()
				{
					Name = strName,
					ValueAccessor = valAccess,
					Ascending = bAscending
				});
				TrimExcess();
				return true;
			}
			return false;
		}

		public void RemoveProperty(string strName)
		{
			int intIndex = 0;
			while(intIndex < _listProperties.Count)
			{
				if(String.Compare(_listProperties[intIndex].Name, strName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					_listProperties.RemoveAt(intIndex);
				}
				else
				{
					intIndex++;
				}
			}
		}

		public bool? GetPropertyDirection(string strName)
		{
			for(int i = 0; i < _listProperties.Count; i++)
			{
				if (String.Compare(_listProperties[i].Name, strName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return _listProperties[i].Ascending;
				}
			}
			return null;
		}

		public void Clear()
		{
			_listProperties.Clear();
		}

		public int Compare(T x, T y)
		{
			int intRet;
			foreach (var endProp in _listProperties)
			{
				var objLeft = endProp.ValueAccessor.GetValue(x);
				var objRight = endProp.ValueAccessor.GetValue(y);
				// Comparer.Default puts null before any non-null value and otherwise needs
				// IComparable values. A descending key negates the result, and with no keys every
				// pair compares equal.
				intRet = Comparer.Default.Compare(objLeft, objRight);
				if (intRet != 0)
				{
					if (endProp.Ascending)
						return intRet;
					else
						return intRet * -1;
				}
			}
			return 0;
		}

		public void TrimExcess()
		{
			while(_listProperties.Count > _intMaxCapacity)
			{
				_listProperties.RemoveAt(_listProperties.Count - 1);
			}
		}
	}
}
