/*
 * Keeps NameMap entries in an ArrayList sorted by From, ordinal and ignoring case, so that name
 * lookups use binary search and each name appears once. Add is the only member that inserts, and
 * it inserts at the sorted position; the members taking an index or a NameMap work on the list as
 * it stands.
 */
using System;
using System.Collections;

namespace WelmeLio.Core.Collections.Extras
{
	public class NameMapCollection : ICollection
	{
		readonly ArrayList _alContainer = new ArrayList();

		public NameMapCollection()
		{}

		public NameMap Add(string strName)
		{
			NameMap nmFound;

			// A miss returns the bitwise complement of the insertion point: in an empty list it is
			// -1, and ~(-1) is 0. A name that differs only in case finds the existing entry.
			int iFind = this._alContainer.BinarySearch(strName);
			if (iFind >= 0)
			{
				nmFound = (NameMap)this._alContainer[iFind];
			}
			else
			{
				nmFound = new NameMap(strName);

				_alContainer.Insert(~iFind, nmFound);
			}
		
			return nmFound;
		}

		public void Remove(string strName)
		{
			int iFind = this._alContainer.BinarySearch(strName);
			if (iFind >= 0)
			{
				this._alContainer.RemoveAt(iFind);
			}
		}

		/// <summary>
		/// NameMap does not override Equals, so this removes only the same instance.
		/// </summary>
		public void Remove(NameMap value)
		{
			this._alContainer.Remove(value);
		}
		
		public void RemoveAt(int index)
		{
			this._alContainer.RemoveAt(index);
		}

		public bool Contains(string strName)
		{
			return this._alContainer.BinarySearch(strName) >= 0;
		}

		public bool Contains(NameMap value)
		{
			return this._alContainer.Contains(value);
		}

		public void Clear()
		{
			this._alContainer.Clear();
		}

		public int IndexOf(NameMap value)
		{
			return this._alContainer.IndexOf(value);
		}
		
		public int IndexOf(string strName)
		{
			int iFind = this._alContainer.BinarySearch(strName);
			if (iFind >= 0)
			{ return iFind; }

			return -1;
		}

		public NameMap this[string strName]
		{
			// Reading an unknown name adds a new entry, so Count can grow through this getter.
			get{ return Add(strName); }
		}
		
		public NameMap this[int index]
		{
			get{ return (NameMap)this._alContainer[index]; }
		}

		public bool IsSynchronized
		{
			get{ return this._alContainer.IsSynchronized; }
		}
      
		public int Count
		{
			get{ return this._alContainer.Count; }
		}
		
		public void CopyTo(Array array, int index)
		{ this._alContainer.CopyTo(array, index); }


		public object SyncRoot
		{
			get{ return this._alContainer.SyncRoot; }
		}

		public IEnumerator	GetEnumerator()
		{
			return this._alContainer.GetEnumerator();
		}
	}
}
