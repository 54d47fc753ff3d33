/*
 * Keeps a list of filters, marks them accepting or rejecting through the collection's flag, and
 * counts changes in a version number. Every insert, removal, clear or item change increments the
 * version; FilterAcceptReject compares it to decide when to rebuild. Inserts and removals pass
 * through overridable hooks, and the after-hooks set or clear each filter's owner.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.IO.FileSystem.DeviceFilter
{
	public class FilterCollection : IEnumerable<Filter>
	{
		#region Member Variables

		readonly List<Filter> _lstFilters;
		readonly bool _bAccept;

		int _nVersion;

		#endregion

		#region Construction

		/// <summary>
		/// The public constructor always makes an accepting collection; rejecting ones come only
		/// from the internal constructor.
		/// </summary>
		public FilterCollection()
			: this(true) { }
		internal FilterCollection(bool bAccept)
		{
			_lstFilters = new List<Filter>();
			_bAccept = bAccept;
		}

		#endregion

		#region IEnumerable

		IEnumerator<Filter> IEnumerable<Filter>.GetEnumerator() { return _lstFilters.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _lstFilters.GetEnumerator(); }

		#endregion

		#region Public Properties

		public int Count { get { return _lstFilters.Count; } }
		public int Version { get { return _nVersion; } }

		public Filter this[int index] { get { return _lstFilters[index]; } }

		#endregion

		#region Public Methods

		public int Add(string strFilter) { return Add(new Filter(strFilter)); }
		/// <summary>
		/// Returns the new index. Setting the owner in OnInsertComplete also flips the weighting
		/// sign to suit this collection, and the filter's owner becomes the collection that last
		/// inserted it.
		/// </summary>
		public int Add(Filter value)
		{
			int intRet = _lstFilters.Count;
			OnInsert(intRet, value);
			_lstFilters.Add(value);
			OnInsertComplete(intRet, value);

			return intRet;
		}
		public void Insert(int index, Filter value)
		{
			OnInsert(index, value);
			_lstFilters.Insert(index, value);
			OnInsertComplete(index, value);
		}
		public void Remove(Filter value)
		{
			// A filter that is not in the list gives -1. RemoveAt(-1) then throws
			// ArgumentOutOfRangeException before the owner is cleared or the version changes.
			int intIndex = IndexOf(value);
			OnRemove(intIndex, value);
			_lstFilters.RemoveAt(intIndex);
			OnRemoveComplete(intIndex, value);
		}
		public void RemoveAt(int index)
		{
			Filter itemAt = this[index];
			OnRemove(index, itemAt);
			_lstFilters.RemoveAt(index);
			OnRemoveComplete(index, itemAt);
		}
		public void Clear()
		{
			OnClear();
			_lstFilters.Clear();
			OnClearComplete();
		}

		public bool Contains(Filter value) { return _lstFilters.Contains(value); }
		public int IndexOf(Filter value) { return _lstFilters.IndexOf(value); }

		#endregion

		#region Internal Methods

		internal bool _Accept { get { return _bAccept; } }

		#endregion

		#region Protected Methods

		protected virtual void OnClear()
		{
			// Owners are cleared and the version bumped while the filters are still in the list,
			// before it is emptied.
			foreach (Filter filterItem in _lstFilters) { filterItem._Owner = null; }
			_nVersion++;
		}
		protected virtual void OnClearComplete() { }
		protected virtual void OnInsert(int index, Filter value) { }
		protected virtual void OnInsertComplete(int index, Filter value)
		{
			value._Owner = this;
			_nVersion++;
		}
		protected virtual void OnRemove(int index, Filter value) { }
		protected virtual void OnRemoveComplete(int index, Filter value)
		{
			value._Owner = null;
			_nVersion++;
		}
		protected virtual void OnSet(int index, Filter value) { }
		protected virtual void OnSetComplete(int index, Filter value)
		{
			value._Owner = this;
			_nVersion++;
		}

		#endregion

		#region Class Methods

		internal void OnItemChanged(Filter filtChange)
		{
			_nVersion++;
		}

		#endregion
	}
}
