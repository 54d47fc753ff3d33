/*
 * Keeps an ordered list of LookupItem<T> with unique codes, writable only while Loading is true.
 * Loading is true from construction until internal code turns it off. Every add, insert, remove
 * and clear first calls CheckLoading, and adds and inserts then call CheckCode to reject
 * duplicates. Lookups scan linearly, comparing codes with object.Equals. Once Loading is false,
 * the list is read-only and IsReadOnly and IsFixedSize report true; indexer assignments are
 * ignored in every state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

using WelmeLio.Core.Data.Persistance.Direct.Interfaces;

namespace WelmeLio.Core.Data.Persistance.Direct.LookupList
{
	public class LookupItemCollection<T> :
		IList<LookupItem<T>>, ILookupItemCollection
	{
		private readonly List<LookupItem<T>> _lstData = new List<LookupItem<T>>(); //Main Data List
		private bool _bLoading = true; //Update Switch

		public int Count => _lstData.Count;
		public LookupItem<T> this[int intIndex]
		{
			get => _lstData[intIndex];
			// Assignments are discarded without error; use RemoveAt and Insert to replace an item.
			set { } //No Setter
		}
		object System.Collections.IList.this[int intIndex]
		{
			get => _lstData[intIndex];
			set { } //No Setter
		}
		/// <summary>
		/// Returns null for an unknown code. For LookupItemCollection&lt;int&gt;, an int argument
		/// binds to the position indexer above, since C# prefers the non-generic parameter type.
		/// </summary>
		public LookupItem<T> this[T tCode] => FindCode(tCode);
		public bool IsReadOnly => !_bLoading;
		public bool IsFixedSize => !_bLoading;
		public bool IsSynchronized => false;
		public object SyncRoot => _lstData;
		internal bool Loading
		{
			get { return _bLoading; }
			set { _bLoading = value; }
		}

		public IEnumerator<LookupItem<T>> GetEnumerator() => _lstData.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _lstData.GetEnumerator();

		#region "Data Management"
		/// <summary>
		/// Checks the item's committed Code, so an uncommitted edit on the item is not what gets
		/// tested.
		/// </summary>
		public void Add(LookupItem<T> item)
		{
			//Documentation
			CheckLoading();
			CheckCode(item.Code);

			//Execution
			_lstData.Add(item);
		}
		/// <summary>
		/// Returns the appended item's index, Count - 1.
		/// </summary>
		public int Add(object value)
		{
			//Documentation
			Add((LookupItem<T>)value);

			//Execution
			return _lstData.Count - 1;
		}

		/// <summary>
		/// Puts the new item before all existing ones.
		/// </summary>
		public void AddTop(T tCode, string strName)
		{
			//Documentation
			CheckLoading();
			CheckCode(tCode);

			//Execution
			_lstData.Insert(0, new LookupItem<T>(tCode, strName));
		}
		public void Add(T tCode, string strName)
		{
			//Documentation
			CheckLoading();
			CheckCode(tCode);

			//Execution
			_lstData.Add(new LookupItem<T>(tCode, strName));
		}

		public void Insert(int index, LookupItem<T> item)
		{
			//Documentation
			CheckLoading();
			CheckCode(item.Code);

			//Execution
			_lstData.Insert(index, item);
		}
		public void Insert(int index, object value)
		{
			//Execution
			Insert(index, (LookupItem<T>)value);
		}

		/// <summary>
		/// List.Remove uses LookupItem's equality, which the class does not override, so this
		/// matches by reference, unlike IndexOf and Contains, which match by code.
		/// </summary>
		public bool Remove(LookupItem<T> item)
		{
			//Documentation
			CheckLoading();

			//Execution
			return _lstData.Remove(item);
		}
		public void Remove(object value)
		{
			//Execution
			Remove((LookupItem<T>)value);
		}

		public void RemoveAt(int index)
		{
			//Documentation
			CheckLoading();

			//Execution
			_lstData.RemoveAt(index);
		}

		public void Clear()
		{
			//Documentation
			CheckLoading();

			//Execution
			_lstData.Clear();
		}
		#endregion

		#region "Lookup Functionality"
		/// <summary>
		/// object.Equals lets a null code match a null code; returns the first match, or -1 if
		/// there is none.
		/// </summary>
		public int IndexOf(T tCode)
		{
			for (int intIndex = 0; intIndex < _lstData.Count; intIndex++)
				if (object.Equals(_lstData[intIndex].Code, tCode))
					return intIndex;
			return -1;
		}
		public int IndexOf(LookupItem<T> item) => IndexOf(item.Code);
		public int IndexOf(object value)
		{
			return IndexOf((LookupItem<T>)value);
		}

		public bool Contains(LookupItem<T> item) => IndexOf(item.Code) != -1;
		public bool Contains(object value)
		{
			return Contains((LookupItem<T>)value);
		}

		/// <summary>
		/// Returns an empty string for an unknown code.
		/// </summary>
		public string CodeToName(T tCode)
		{
			int intIndex = IndexOf(tCode);
			if (intIndex != -1)
				return _lstData[intIndex].Name;
			else
				return string.Empty;
		}
		public LookupItem<T> FindCode(T tCode)
		{
			int intIndex = IndexOf(tCode);
			if (intIndex != -1)
				return _lstData[intIndex];
			else
				return null;
		}
		#endregion

		#region "Interface Implementations"
		/// <summary>
		/// The array needs room for Count items from arrayIndex, or the array indexer throws.
		/// </summary>
		public void CopyTo(LookupItem<T>[] array, int arrayIndex)
		{
			for(int intIndex = 0; intIndex < _lstData.Count; intIndex++)
				array[intIndex + arrayIndex] = _lstData[intIndex];
		}
		public void CopyTo(Array array, int index)
		{
			for(int intIndex = 0; intIndex < _lstData.Count; intIndex++)
				array.SetValue(_lstData[intIndex], intIndex + index);
		}
		#endregion

		#region "Internal Implementation"
		private void CheckLoading()
		{
			if (!_bLoading)
				throw new System.Data.ReadOnlyException("The list is readonly.");
		}
		/// <summary>
		/// Runs before every add and insert, so codes stay unique; adding code 5 twice throws on
		/// the second add.
		/// </summary>
		private void CheckCode(T tCode)
		{
			if (IndexOf(tCode) != -1)
				throw new System.Data.DuplicateNameException("'" + tCode + "' already exists in the list.");
		}
		#endregion
	}
}
