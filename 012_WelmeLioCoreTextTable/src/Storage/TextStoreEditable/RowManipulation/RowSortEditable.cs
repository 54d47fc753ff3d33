/*
 * A mutable sort specification for editing. It holds an ordered list of sort properties plus the
 * case, symbol and culture settings. A version counter rises on every effective change. Most list
 * changes also raise SortChanged, which HoldEvents can suspend and later collapse into one event.
 * Adding methods remove any existing entry for the column first, so each column appears at most
 * once. The list is then trimmed to SizeLimit. Toggle tracks repeated toggles of the top column to
 * cycle it through ascending, descending and removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation {
	public class RowSortEditable : IRowSort {
		#region constructor(s)
		internal RowSortEditable() { }
		public RowSortEditable(RowSort rcCopy) {
			// The limit comes from RowSort.SizeLimit, but the copied entries are not trimmed to
			// it.
			int intIndex = 0; _intSizeLimit = RowSort.SizeLimit; // Floor to the current limit as an edtiable object.
			for (; intIndex < rcCopy.Count; intIndex++) {
				RowSortProperty rcItem = rcCopy[intIndex];
				_lstProperties.Add(new RowSortProperty(rcItem.Column, rcItem.SortType, rcItem.Direction));
			}
		}
		#endregion

		#region Properties and Indexer
		public int Count { get { return _lstProperties.Count; } }
		/// <summary>
		/// The setter clamps to 1 to 10 and drops entries from the bottom when the list is now too
		/// long.
		/// </summary>
		public int SizeLimit { get { return _intSizeLimit; }
			set {
				value = Math.Max(value, 1);
				value = Math.Min(value, 10);
				if (!Equals(value, _intSizeLimit)) {
					_intSizeLimit = value;
					Trim(_intSizeLimit, false);
					_intVersion++;
					OnFilterChanged();
				}
			} }
		public bool MatchCase {
			get { return _matchCase; } 
			// MatchCase and IgnoreSymbols only bump the version. They raise no SortChanged event.
			set { if (!Equals(_matchCase, value)) { _matchCase = value; _intVersion++; } }
		}
		public bool IgnoreSymbols {
			get { return _ignoreSymbols; }
			set { if (!Equals(_ignoreSymbols, value)) { _ignoreSymbols = value; _intVersion++; } }
		}
		/// <summary>
		/// An unknown or null name falls back to the current culture. The stored name is the
		/// resolved culture's Name, so a later read may differ from the string that was assigned.
		/// </summary>
		public string SortRegionName {
			get { return _strSortRegion; }
			set {
				if (!string.Equals(_strSortRegion, value)) {
					try { _ciSortRegion = CultureInfo.GetCultureInfo(value); } catch (Exception) {
						_ciSortRegion = CultureInfo.CurrentCulture;
					}
					_strSortRegion = _ciSortRegion.Name;
					_intVersion++;
				}
			}
		}
		public CultureInfo SortRegion { get { return _ciSortRegion; } }
		public int Version { get { return _intVersion; } }
		public RowSortProperty this[int intIndex] { get { return _lstProperties[intIndex]; } }
		public RowSortProperty this[Column colIndex] {
			get {
				int intIndex = IndexOf(colIndex);
				if (intIndex != -1)
					return _lstProperties[intIndex];
				else
					return null;
			}
		}
		/// <summary>
		/// While held, changes are only counted. Releasing the hold raises a single event if
		/// anything was held.
		/// </summary>
		public bool HoldEvents { get { return _bHoldEvents; } set { _bHoldEvents = value; if (!_bHoldEvents && _nEventsOutstanding>0) OnFilterChanged();} }
		#endregion

		#region Events
		private event EventHandler _eventSortChanged;
		public event EventHandler SortChanged {
			add { _eventSortChanged += value; }
			remove { _eventSortChanged -= value; }
		}
		#endregion

		#region  Mutation Methods
		/// <summary>
		/// Only an existing entry is changed, and its RowSortProperty object is edited in place. An
		/// absent column is ignored.
		/// </summary>
		public void Set(Column colSource, SortDirection dirDirection) {
			int intIndex = IndexOf(colSource);
			if (intIndex != -1)
			{
				var sortProperty = _lstProperties[intIndex];
				if (sortProperty.Direction != dirDirection)
				{
					sortProperty.Direction = dirDirection;
					_intVersion++;
					OnFilterChanged();
				}
			}
		}
		public void AddTop(Column colSource, SortDirection dirDirection) {
			RemoveExisting(colSource, true);
			_lstProperties.Insert(0, new RowSortProperty(colSource, colSource.ColumnType, dirDirection));
			Trim(_intSizeLimit, false);
			_intVersion++; OnFilterChanged();
		}
		public void AddBottom(Column colSource, SortDirection dirDirection) {
			RemoveExisting(colSource, true);
			_lstProperties.Add(new RowSortProperty(colSource, colSource.ColumnType, dirDirection));
			Trim(_intSizeLimit, false);
			_intVersion++; OnFilterChanged();
		}
		public void AddBottom(Column colSource, TextType sortType, SortDirection dirDirection) {
			RemoveExisting(colSource, true);
			_lstProperties.Add(new RowSortProperty(colSource, sortType, dirDirection));
			Trim(_intSizeLimit, false);
			_intVersion++; OnFilterChanged();
		}
		public void Toggle(Column colSource, bool top) { Toggle(colSource, top, -1); }
		/// <summary>
		/// A limit below 1 means the property limit; a larger value is capped to it. Trace on an
		/// empty list with top true: the first call adds A ascending. The second finds A at index
		/// 0, counts 1 and re-adds it descending. The third counts 2, leaves A removed and resets
		/// the count. Adding at the bottom trims from the top, and adding at the top trims the
		/// bottom.
		/// </summary>
		public void Toggle(Column colSource, bool top, int intSizeLimit) {
			SortDirection dirDirection; bool bLimitIsProperty = false;
			if (intSizeLimit < 1) { intSizeLimit = _intSizeLimit; bLimitIsProperty = true; } else
				intSizeLimit = Math.Min(intSizeLimit, _intSizeLimit);
			dirDirection = (RemoveExisting(colSource, bLimitIsProperty) == SortDirection.Ascending)
							? SortDirection.Descending : SortDirection.Ascending;
			if (_intSameColCount < 2) { // After the same top column has been toggled twice in a row, it is removed instead of re-added.
				if (top)
					_lstProperties.Insert(0, new RowSortProperty(colSource, colSource.ColumnType, dirDirection));
				else
					_lstProperties.Add(new RowSortProperty(colSource, colSource.ColumnType, dirDirection));
				Trim(intSizeLimit, !top);
			} else
				_intSameColCount = 0;
			_intVersion++; OnFilterChanged();
		}
		public void Insert(int intIndex, Column colSource, SortDirection dirDirection) {
			// Only an insert at position 0 counts toward the repeated-top-toggle tracking.
			RemoveExisting(colSource, (intIndex == 0) ? true : false);
			_lstProperties.Insert(intIndex, new RowSortProperty(colSource, colSource.ColumnType, dirDirection));
			Trim(_intSizeLimit, false);
			_intVersion++; OnFilterChanged();
		}
		public void Remove(Column colSource) {
			int intIndex = IndexOf(colSource);
			if (intIndex != -1) {
				_lstProperties.RemoveAt(intIndex);
				_intVersion++; OnFilterChanged();
			}
		}
		public bool Contains(Column colSource) { return IndexOf(colSource) != -1; }
		// Collection clear, raising a change message when anything was removed.
		public void Clear() {
			if (_lstProperties.Count > 0) {
				_lstProperties.Clear();
				_intSameColCount = 0; _intVersion++; OnFilterChanged();
			}
		}
		// A full section clear, without raising events or changing the version.
		public void SilentReset() {
			_lstProperties.Clear(); _intSameColCount = 0;
		}
		public void SetFromColumn(Column colSource, SortDirection dirDirection) {
			_lstProperties.Clear(); _intSameColCount = 0;
			_lstProperties.Add(new RowSortProperty(colSource, colSource.ColumnType, dirDirection));
			_intVersion++; OnFilterChanged();
		}
		/// <summary>
		/// Copies the entries and the size limit only. Case, symbol and region settings stay as
		/// they were, and the copied list is not trimmed.
		/// </summary>
		public void SetFromCopy(RowSortEditable rcCopy) {
			int intIndex = 0; _intSizeLimit = rcCopy._intSizeLimit;
			_lstProperties.Clear(); _intSameColCount = 0;
			for (; intIndex < rcCopy._lstProperties.Count; intIndex ++) {
				RowSortProperty rcItem = rcCopy._lstProperties[intIndex];
				_lstProperties.Add(new RowSortProperty(rcItem.Column, rcItem.SortType, rcItem.Direction));
			}
			_intVersion++; OnFilterChanged();
		}
		#endregion

		#region ColumnCollection support functions
		public bool IsEmpty() {
			if (_lstProperties == null) return true;
			return _lstProperties.Count == 0;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns the removed entry's direction, or Descending when the column is absent, so the
		/// flip in Toggle starts a new column as Ascending. The count rises only when
		/// bCheckExisting is set and the column was on top; any other case resets it to zero.
		/// </summary>
		private SortDirection RemoveExisting(Column colSource, bool bCheckExisting) {
			SortDirection dirReturn = SortDirection.Descending;
			int colIndex = IndexOf(colSource);
			if (colIndex != -1) {
				if (bCheckExisting)
					_intSameColCount = (colIndex == 0) ? _intSameColCount + 1 : 0;
				else
					_intSameColCount = 0;
				dirReturn = _lstProperties[colIndex].Direction;
				_lstProperties.RemoveAt(colIndex);
			} else
				_intSameColCount = 0;
			return dirReturn;
		}
		/// <summary>
		/// A size of zero or less trims nothing. When top is true, entries are removed from the
		/// front.
		/// </summary>
		private void Trim(int intSize, bool top) {
			if (intSize > 0)
				while (_lstProperties.Count > intSize) {
					if (top)
						_lstProperties.RemoveAt(0);
					else
						_lstProperties.RemoveAt(_lstProperties.Count - 1);
				}
		}
		#endregion

		#region Protected Methods
		private int IndexOf(Column colSource) { return _lstProperties.FindIndex(ent => ent.Column.ID == colSource.ID); }

		protected internal virtual void OnFilterChanged()
        {
            // A held change only increments the counter. A raised event clears it.
            if (_bHoldEvents) { _nEventsOutstanding++; return; }
            _nEventsOutstanding = 0; // Reset the outstanding count.
            if (_eventSortChanged != null) _eventSortChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Private Data Structures
        /// <summary>
        /// _intSameColCount counts consecutive toggles of the column at index 0; _intVersion counts
        /// effective changes.
        /// </summary>
        private int _intSameColCount, _intVersion;
        private readonly List<RowSortProperty> _lstProperties = new List<RowSortProperty>();
        private bool _matchCase, _ignoreSymbols; // Sorting attributes.
        private int _intSizeLimit = 3; // Sorted columns tracking.
        private string _strSortRegion = CultureInfo.CurrentCulture.Name;
        private CultureInfo _ciSortRegion = CultureInfo.CurrentCulture;
        private bool _bHoldEvents; private int _nEventsOutstanding;
        #endregion
    }
}
