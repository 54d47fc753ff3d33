/*
 * Reads, parses, hashes and compares rows through a fixed, ordered list of columns, using one set
 * of case, symbol and culture settings. The column list is copied at construction and never
 * changed afterwards. The string comparer is built once from the settings. Compare and
 * RowsAreEqual go through the columns in order, and the first column that differs decides the
 * result. Non-text columns are compared by their parsed values. RowHashCode instead hashes the raw
 * text of each column with the same comparer. RowCompRef and RowCompRefSim use both methods as
 * their equality and hash.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


using WelmeLio.Core.Extensions;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation.Interface;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation
{
	public class RowAccessor : IComparer<Row>
	{
		#region constructor(s)
		/// <summary>
		/// The columns are copied into a private list, so the accessor keeps the column set it had
		/// when it was built. The comparer is created last because CreateStringComparer reads the
		/// settings fields assigned just before it.
		/// </summary>
		public RowAccessor(IEnumerable<Column> enumColumns, bool matchCase, bool ignoreSymbols, CultureInfo cultureInfo) {
			_matchCase = matchCase;
			_ignoreSymbols = ignoreSymbols;
			_cultureInfo = cultureInfo;
			foreach (var colCheck in enumColumns)
				_lstColumns.Add(colCheck);
			_stringComparer = CreateStringComparer();
		}
		/// <summary>
		/// Used only by Copy: it takes the same settings and columns and builds its own comparer
		/// from them.
		/// </summary>
		private RowAccessor(RowAccessor rcCopy) {
			_matchCase = rcCopy._matchCase;
			_ignoreSymbols = rcCopy._ignoreSymbols;
			_cultureInfo = rcCopy._cultureInfo;
			foreach (var colCheck in rcCopy._lstColumns)
				_lstColumns.Add(colCheck);
			_stringComparer = CreateStringComparer();
		}
		#endregion
		#region Properties
		public int Count { get { return _lstColumns.Count; } }
		public Column this[int intIndex] { get { return _lstColumns[intIndex]; } }
		public CultureInfo Culture { get { return _cultureInfo; } }
		/// <summary>
		/// Null and whitespace-only cells count as blank. An accessor with no columns reports every
		/// row as empty.
		/// </summary>
		public bool IsRowEmpty(Row rowCheck) {
			foreach (Column colCheck in _lstColumns)
				if (!string.IsNullOrWhiteSpace(rowCheck[colCheck]))
					return false;
			return true;
		}
		#endregion
		#region RowCompRef support methods and properties.
		public bool RowsAreEqual(Row rowLeft, Row rowRight) { return Compare(rowLeft, rowRight) == 0; }
		/// <summary>
		/// Folds each column's hash as hash = hash * 23 + h, starting from 17. For two columns with
		/// text hashes h1 and h2 the result is (17 * 23 + h1) * 23 + h2 = (391 + h1) * 23 + h2.
		/// Null text is hashed as the empty string.
		/// </summary>
		public int RowHashCode(Row rowCheck) {
			int intReturn = 17; string strCompare;
			foreach (Column colCheck in _lstColumns) {
				strCompare = rowCheck[colCheck] ?? string.Empty;
				intReturn = intReturn * 23 + _stringComparer.GetHashCode(strCompare);
			}
			return intReturn;
		}
		#endregion
		#region ColumnCollection support methods
		/// <summary>
		/// Columns match by ID rather than by reference, so a different Column object with the same
		/// ID still counts as contained.
		/// </summary>
		private int IndexOf(Column colCompare) { return _lstColumns.FindIndex(ent => ent.ID == colCompare.ID); }
		public bool Contains(Column colCompare) { return IndexOf(colCompare) != -1; }
		public RowAccessor Copy() { return new RowAccessor(this); }
		#endregion
		#region RowAccess support methods
		// The GetText methods are equivalent to calling rowSource[columnBase].
		public string GetText(Column colCompare, Row rowSource) { return rowSource[colCompare]; }
		public string GetText(int colIndex, Row rowSource) { return GetText(_lstColumns[colIndex], rowSource); }

		// Returns the text of every column of the row, in column order.
		public IEnumerable<string> GetAllText(Row rowSource) {
			for (int intIndex = 0; intIndex < _lstColumns.Count; intIndex++)
				yield return rowSource[_lstColumns[intIndex]];
		}

		// The GetValue methods are similar to GetText, but non-generic type columns will have a parse passed upon them.
		public IComparable GetValue(Column colCompare, Row rowSource) {
			// Text columns return the raw cell string. Other types go through TryParseValue with
			// the accessor's culture, and a parsed result that is not IComparable comes back as
			// null.
			if (colCompare.ColumnType == Constant.TextType.Text)
				return rowSource[colCompare];
			object objParsed; colCompare.TryParseValue(_cultureInfo, rowSource[colCompare], out objParsed);
			return objParsed as IComparable;
		}
		public IComparable GetValue(int colIndex, Row rowSource) { return GetValue(_lstColumns[colIndex], rowSource); }

		// CreateStringComparer creates a local copy of the string comparer, with the current settings.
		public StringComparer CreateStringComparer() {
			return _cultureInfo.CreateStringComparer(_matchCase, _ignoreSymbols);
		}
		#endregion

		// IComparer<Row> implementation.
		public int Compare(Row x, Row y) {
			int intCompare = 0;
			// The loop stops at the first column whose comparison is non-zero, so earlier columns
			// take precedence.
			for (int intIndex = 0; intCompare == 0 && intIndex < _lstColumns.Count; intIndex++) {
				Column colCheck = _lstColumns[intIndex];
				IComparable objLeft = GetValue(colCheck, x);
				IComparable objRight = GetValue(colCheck, y);
				// A null value sorts before any non-null value, and two nulls are equal.
				if (objLeft == null)
					if (objRight == null)
						intCompare = 0;
					else
						intCompare = -1;
				else if (objRight == null)
					intCompare = 1;
				else if (objLeft is string)
					intCompare = _stringComparer.Compare(objLeft as string, objRight as string);
				else
					intCompare = objLeft.CompareTo(objRight);
			}
			return intCompare;
		}

		#region Private Data Structures
		private readonly List<Column> _lstColumns = new List<Column>();
		private readonly bool _matchCase;
		private readonly bool _ignoreSymbols;
		private readonly CultureInfo _cultureInfo;
		private readonly StringComparer _stringComparer;
		#endregion
	}
}
