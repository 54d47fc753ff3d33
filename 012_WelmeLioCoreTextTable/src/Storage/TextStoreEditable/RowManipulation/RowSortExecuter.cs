/*
 * Takes a snapshot of a RowSort and uses it as a row comparer with fixed case, symbol and culture
 * settings. Each sort property gets a helper that parses non-text cells and caches the parsed
 * values by row ID under a lock. Compare goes through the properties in order, negates the result
 * for descending entries and falls back to the row IDs when all keys tie. Because parsed values
 * are cached for the executer's lifetime, edits made to rows after the first read are not seen by
 * the same executer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation {
	public class RowSortExecuter : IComparer<Row> {
		#region Constructor(s)
		internal RowSortExecuter(RowSort rsCopy, bool matchCase, bool ignoreSymbols, CultureInfo cultureInfo) {
			int intIndex = 0;
			_matchCase = matchCase;
			_ignoreSymbols = ignoreSymbols;
			// A null culture falls back to the current culture for both parsing and string
			// comparison.
			_cultureInfo = cultureInfo ?? CultureInfo.CurrentCulture;
			_lstProperties = new PropertyExe[rsCopy.Count];
			for (; intIndex < rsCopy.Count; intIndex++)
				_lstProperties[intIndex] = new PropertyExe(rsCopy[intIndex], _cultureInfo);
			_stringComparer = _cultureInfo.CreateStringComparer(_matchCase, _ignoreSymbols);
		}
		#endregion

		#region Properties and Indexer
		public int Count {
			get {
				if (_lstProperties == null) return 0;
				return _lstProperties.Length;
			}
		}
		#endregion

		// IComparer<Row> implementation.
		public int Compare(Row x, Row y) {
			// A null array gives 0, but later lines use _lstProperties unguarded, so this check
			// must stay ahead of them.
			if (_lstProperties == null) return 0;
			int intCompare = 0;
			// The first property that gives a non-zero result decides the order.
			for (int intIndex = 0; intCompare == 0 && intIndex < _lstProperties.Length; intIndex++)
			{
				PropertyExe sortProperty = _lstProperties[intIndex];
				IComparable objLeft = sortProperty.GetValue(x);
				IComparable objRight = sortProperty.GetValue(y);
				if (objLeft == null)
					intCompare = (objRight == null) ? 0 : -1;
				else if (objRight == null)
					intCompare = 1;
				else if (objLeft is string)
					intCompare = _stringComparer.Compare(objLeft as string, objRight as string);
				else
					intCompare = objLeft.CompareTo(objRight);
				// The sign flips after the null checks, so in descending order nulls sort after
				// values.
				if (sortProperty.Direction == SortDirection.Descending)
					intCompare *= -1;
			}
			// Rows equal on every key are ordered by ID instead of comparing as 0.
			if (intCompare == 0)
				intCompare = (int) (x.ID - y.ID);
			return intCompare;
		}

		#region Private Structures
		// Special implementation, with the cache - the constructor requires a specialized value to implement the cache.
		private class PropertyExe {
			#region Constructor(s)
			/// <summary>
			/// Only non-text sort types get a cache. Text cells are read directly each time.
			/// </summary>
			internal PropertyExe(RowSortProperty property, CultureInfo cultureInfo) {
				_colCompare = property.Column;
				_sortType = property.SortType; _dirDirection = property.Direction;
				_cultureInfo = cultureInfo;
				if (_sortType != TextType.Text) // We don't cache value generic reads.
					_valueCache = new Dictionary<ulong, IComparable>();
			}
			#endregion

			#region Properties
			public Column Column { get { return _colCompare; } }
			public TextType SortType { get { return _sortType; } }
			public SortDirection Direction { get { return _dirDirection; } }
			#endregion

			#region Methods
			// Returns the parsedrow, as well as attempting to update the read cache.
			internal IComparable GetValue(Row rowSource) {
				// Text properties return the cell string and skip the lock.
				if (_valueCache == null) // Non-cached, generic query.
					return rowSource[_colCompare];
				// Otherwise, we have an locking get or refresh.
				lock (_syncLock) {
					IComparable objReturn;
					// Attempt to read it from the cache.
					if (_valueCache.TryGetValue(rowSource.ID, out objReturn))
						return objReturn;
					// A failed parse or a non-comparable result is cached as null too, so it is
					// not parsed again.
					object objParse; // Get the value from the source.
					_sortType.TryParseValue(_cultureInfo, rowSource[_colCompare], out objParse);
					objReturn = objParse as IComparable;
					// Add it to the cache and exit.
					_valueCache.Add(rowSource.ID, objReturn);
					return objReturn;
				}
			}
			#endregion

			#region Private Data Structures
			private readonly Column _colCompare;
			private readonly TextType _sortType; private readonly SortDirection _dirDirection;
			private readonly CultureInfo _cultureInfo;
			private readonly Dictionary<ulong, IComparable> _valueCache;
			private readonly object _syncLock = new object();
			#endregion
		}
		#endregion

		#region Private Data Members
		private readonly PropertyExe[] _lstProperties;
        private readonly bool _matchCase, _ignoreSymbols;
		private readonly CultureInfo _cultureInfo;
		private readonly StringComparer _stringComparer;
		#endregion
	}
}
