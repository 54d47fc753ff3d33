/*
 * Filters report rows by per-column rules. A Filter holds one comparison (text, ordering or range)
 * with its values and flags, and tests a row by reading its owner column's typed cell value. A
 * FilterCollection keeps the sorted, duplicate-free filters for one column. A FilterGroup maps
 * columns to collections and combines their results with And/Or relations, both among filters
 * within a column and across columns. Every change to a collection or relation reaches the group's
 * OnFilterChanged, which raises FilterChanged or, while HoldEvents is set, counts the change for
 * one later event. A Filter must belong to a collection before IsMatch or MakeDescription is
 * called, since both read the owner's column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Helper;
using WelmeLio.Core.Text.Common;

namespace WelmeLio.Core.DynamicTable.ReportSource
{
	public class Filter : IComparable
	{
		/// <summary>
		/// Equal, Start_With, End_With, Contain, Match_WildCard and Match_Regular_Expression are
		/// tested against string cells; Equal, Less_than, Greater_than and Between against other
		/// cells. Unknown never matches before Invert is applied.
		/// </summary>
		public enum Comparison
		{
			Equal,
			Start_With,
			End_With,
			Contain,
			Match_WildCard,
			Match_Regular_Expression,
			Less_than,
			Greater_than,
			Between,
			Unknown
		}

		//***************************************************************
		// Event:			Constructor
		//***************************************************************
		public Filter(Comparison cmpType, object objValueOne)
			: this(cmpType, objValueOne, null, false, true, false)
		{
		}

		//***************************************************************
		// Event:			Constructor
		//***************************************************************
		public Filter(Comparison cmpType, object objValueOne, object objValueTwo)
			: this(cmpType, objValueOne, objValueTwo, false, true, false)
		{
		}

		//***************************************************************
		// Event:			Constructor
		//***************************************************************
		public Filter(Comparison cmpType, object objValueOne, object objValueTwo, bool bInvert, bool bMatchCase, bool bIgnoreAccents)
		{
			// The flags are stored before ValueCheck runs because it reads _bIgnoreAccents.
			// RegexCheck runs last because it compiles the already-normalised first value.
			_cmpType = cmpType;
			_bInvert = bInvert;
			_bMatchCase = bMatchCase;
			_bIgnoreAccents = bIgnoreAccents;

			// ValueCheck turns an empty string into null and drops any value that is not
			// IComparable, so a filter on "" behaves as a filter on nothing.
			_objValueOne = ValueCheck(objValueOne);
			_objValueTwo = ValueCheck(objValueTwo);

			RegexCheck();
		}

		//***************************************************************
		// Event:			Owner
		//***************************************************************
		public FilterCollection Owner
		{
			get { return _colOwner; }
		}

		//***************************************************************
		// Event:			Type
		//***************************************************************
		public Comparison Type
		{
			get { return _cmpType; }
		}

		//***************************************************************
		// Event:			Invert
		//***************************************************************
		public bool Invert
		{
			get { return _bInvert; }
		}

		//***************************************************************
		// Event:			Match Case
		//***************************************************************
		public bool MatchCase
		{
			get { return _bMatchCase; }
		}

		//***************************************************************
		// Event:			Ignore Accents
		//***************************************************************
		public bool IgnoreAccents
		{
			get { return _bIgnoreAccents; }
		}

		//***************************************************************
		// Event:			Value1
		//***************************************************************
		public object ValueOne
		{
			get { return _objValueOne; }
		}

		//***************************************************************
		// Event:			Value1
		//***************************************************************
		private string ValueOneString
		{
			get { return _objValueOne as string; }
		}

		//***************************************************************
		// Event:			Value2
		//***************************************************************
		public object ValueTwo
		{
			get { return _objValueTwo; }
		}

		//***************************************************************
		// Event:			IsMatch
		//***************************************************************
		public bool IsMatch(Row rowTest)
		{
			// Requires an owner. The cell is read through the owning collection's column and
			// converted with GetTypedValue, and whether that typed value is a string picks the
			// text branch or the ordering branch below.
			object objTest = _colOwner.Column.GetTypedValue(rowTest[_colOwner.Column]);
			bool bResult = false;

			string strTest = objTest as string;
			if (strTest != null)
			{
				string strComp = ValueOneString;

				if (_bIgnoreAccents)
					strTest = DiacriticsHelper.RemoveDiacritics(strTest);

				// Empty comparison text: Equal with "" matches only empty cells, while Contain
				// with "" matches none. This branch also covers a non-string first value, whose
				// ValueOneString is null.
				if (String.IsNullOrEmpty(strComp))
				{
					switch (_cmpType)
					{
						case Filter.Comparison.Start_With:
						case Filter.Comparison.End_With:
						case Filter.Comparison.Contain:
							bResult = false;
							break;
						case Filter.Comparison.Equal:
						case Filter.Comparison.Match_WildCard:
							bResult = String.IsNullOrEmpty(strTest);
							break;
						case Filter.Comparison.Match_Regular_Expression:
							bResult = false;
							break;
					}

					return ApplyInvert(bResult);
				}

				// Case sensitivity follows MatchCase under the current culture, and wildcard
				// matching passes !MatchCase to IsWildcardMatch. Less_than, Greater_than and
				// Between have no case here, so on text cells they never match before Invert.
				switch (_cmpType)
				{
					case Filter.Comparison.Start_With:
						bResult = strTest.StartsWith(strComp, _bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
						break;
					case Filter.Comparison.End_With:
						bResult = strTest.EndsWith(strComp, _bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
						break;
					case Filter.Comparison.Contain:
						bResult = strTest.IndexOf(strComp, _bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase) != -1;
						break;
					case Filter.Comparison.Equal:
						bResult = strTest.Equals(strComp, _bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
						break;
					case Filter.Comparison.Match_WildCard:
						bResult = strTest.IsWildcardMatch(strComp, !_bMatchCase);
						break;
					case Filter.Comparison.Match_Regular_Expression:
						// If the pattern failed to compile in RegexCheck, _reExpand is null and
						// the rule never matches before Invert.
						if (_reExpand != null)
						{
							bResult = _reExpand.IsMatch(strTest);
						}
						break;
				}
				return ApplyInvert(bResult);
			}
			else
			{
				// Each test calls the filter value's CompareTo with the cell value, so the signs
				// read reversed: Less_than checks value > cell, which means cell < value.
				switch (_cmpType)
				{
					case Filter.Comparison.Equal:
						// A null first value makes Equal match only null cells.
						if (_objValueOne == null)
							bResult = (objTest == null);
						else
							bResult = (_objValueOne.CompareTo(objTest) == 0);
						break;
					case Filter.Comparison.Less_than:
						if (_objValueOne != null)
							bResult = (_objValueOne.CompareTo(objTest) > 0);
						break;
					case Filter.Comparison.Greater_than:
						if (_objValueOne != null)
							bResult = (_objValueOne.CompareTo(objTest) < 0);
						break;
					// Between needs both bounds and is inclusive. With bounds 10 and 20, a cell of
					// 15 gives 10.CompareTo(15) = -1 ≤ 0 and 20.CompareTo(15) = 1 ≥ 0, so it
					// matches, as do 10 and 20 themselves.
					case Filter.Comparison.Between:
						if (_objValueOne != null && _objValueTwo != null)
							bResult = ((_objValueOne.CompareTo(objTest) <= 0) && (_objValueTwo.CompareTo(objTest) >= 0));
						break;
				}
				return ApplyInvert(bResult);
			}
		}

		//***************************************************************
		// Method:		MakeDescription
		//***************************************************************
		public string MakeDescription()
		{
			// Builds text such as 'Name' Not Start With 'Al': the quoted column name, an optional
			// Not, the comparison name with underscores turned to spaces, and the value formatted
			// by the column (or Nothing when the value is null). Only Between appends "and" with
			// the second value.
			Column columnOwner = _colOwner.Column;

			StringBuilder sbDescription = new StringBuilder();

			sbDescription.Append("'");
			sbDescription.Append(columnOwner.Name);
			sbDescription.Append("' ");

			if (_bInvert)
			{
				sbDescription.Append("Not");
				sbDescription.Append(" ");
			}

			sbDescription.Append(_cmpType.ToString().Replace("_", " "));
			sbDescription.Append(" ");

			if (_objValueOne == null)
			{
				sbDescription.Append("Nothing");
			}
			else
			{
				sbDescription.Append("'");
				sbDescription.Append(columnOwner.FormatValueForDisplay(_objValueOne));
				sbDescription.Append("'");
			}

			if (_cmpType == Filter.Comparison.Between)
			{
				sbDescription.Append(" and ");
				if (_objValueTwo == null)
				{
					sbDescription.Append("Nothing");
				}
				else
				{
					sbDescription.Append("'");
					sbDescription.Append(columnOwner.FormatValueForDisplay(_objValueTwo));
					sbDescription.Append("'");
				}
			}

			return sbDescription.ToString();
		}

		/// <summary>
		/// Delegates to CompareTo, so equality ignores the owner and the Invert, MatchCase and
		/// IgnoreAccents flags.
		/// </summary>
		public override bool Equals(object obj)
		{
			return CompareTo((Filter)obj) == 0;
		}

		public override int GetHashCode()
		{
			// Mixes the same fields that CompareTo uses, so filters with the same type and values
			// hash alike.
			if (_objValueOne != null)
			{
				if (_objValueTwo != null)
				{
					return _cmpType.GetHashCode() ^ _objValueOne.GetHashCode() ^ _objValueTwo.GetHashCode();
				}
				else
				{
					return _cmpType.GetHashCode() ^ _objValueOne.GetHashCode();
				}
			}
			else
			{
				return _cmpType.GetHashCode();
			}
		}

		//***************************************************************
		// Event:			CompareTo
		//***************************************************************
		public int CompareTo(Filter obj)
		{
			// Orders by comparison type in enum order, then by first value, then by second value,
			// using Comparer.Default, which sorts null before any value. The flags take no part,
			// so FilterCollection treats two filters that differ only in flags as the same entry.
			int intCompare = _cmpType - obj._cmpType;
			if (intCompare == 0)
			{
				intCompare = Comparer.Default.Compare(_objValueOne, obj._objValueOne);
				if (intCompare == 0)
				{
					intCompare = Comparer.Default.Compare(_objValueTwo, obj._objValueTwo);
				}
			}
			return intCompare;
		}

		//***************************************************************
		// Event:			CompareTo
		//***************************************************************
		int IComparable.CompareTo(object obj)
		{
			return CompareTo((Filter)obj);
		}

		//***************************************************************
		// Event:			UpdateOwner
		//***************************************************************
		internal void _UpdateOwner(FilterCollection colOwner)
		{
			// Set by FilterCollection when the filter is added, and reset to null when it is
			// removed or cleared.
			_colOwner = colOwner;
		}

		//***************************************************************
		// Event:			ApplyInvert
		//***************************************************************
		private bool ApplyInvert(bool bResult)
		{
			if (_bInvert)
				return !bResult;
			else
				return bResult;
		}

		//***************************************************************
		// Event:			ValueCheck
		//***************************************************************
		private IComparable ValueCheck(object objSource)
		{
			// Strips accents only from strings and only when IgnoreAccents is set. IsMatch strips
			// the cell text the same way, so both sides are compared without accents.
			string strSource = objSource as string;
			if (strSource!=null)
			{
				if (strSource.Length == 0)
				{
					return null;
				}

				if (_bIgnoreAccents)
				{
					return DiacriticsHelper.RemoveDiacritics(strSource);
				}
			}

			return objSource as IComparable;
		}

		/// <summary>
		/// Builds the regex once, only for Match_Regular_Expression with a string value, and adds
		/// IgnoreCase unless MatchCase is set. An invalid pattern is swallowed and leaves _reExpand
		/// null.
		/// </summary>
		private void RegexCheck()
		{
			string strValue = ValueOneString;
			if (strValue != null && _cmpType == Filter.Comparison.Match_Regular_Expression)
			{
				try
				{
					RegexOptions roReplace = RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline;
					if (!_bMatchCase)
						roReplace |= RegexOptions.IgnoreCase;

					_reExpand = new Regex(strValue, roReplace);
				}
				catch
				{
				}
			}
		}


		#region Data Definition

		//Filter Settings
		private FilterCollection _colOwner;

		//Filter Rule Definition
		private readonly Comparison _cmpType;
		private readonly bool _bInvert;
		private readonly bool _bMatchCase;
		private readonly bool _bIgnoreAccents;
		/// <summary>
		/// Both values hold the ValueCheck result, so each is either null or IComparable.
		/// </summary>
		private readonly IComparable _objValueOne;
		private readonly IComparable _objValueTwo;

		private Regex _reExpand;
		#endregion Data Definition
	}

	/// <summary>
	/// Holds the filters for one column in a list kept sorted by Filter.CompareTo, which lets Add
	/// find duplicates and insertion points by binary search. Each change notifies the parent
	/// group. Emptying the list through a removal method detaches this column from the group.
	/// </summary>
	public class FilterCollection
	{
		//***************************************************************
		// Event:			Constructor
		//***************************************************************
		internal FilterCollection(FilterGroup fgParent, Column colOwner)
		{
			_fgParent = fgParent;
			_colOwner = colOwner;
		}

		//***************************************************************
		// Event:			Column
		//***************************************************************
		public Column Column
		{
			get { return _colOwner; }
		}

		//***************************************************************
		// Event:			Count
		//***************************************************************
		public int Count
		{
			get { return _lstEntries.Count; }
		}

		//***************************************************************
		// Event:			Item(index)
		//***************************************************************
		public Filter this[int index]
		{
			get { return _lstEntries[index]; }
		}

		//***************************************************************
		// Event:			Add
		//***************************************************************
		public Filter Add(Filter.Comparison cmpType, object objValueOne)
		{
			return Add(new Filter(cmpType, objValueOne));
		}

		//***************************************************************
		// Event:			Add
		//***************************************************************
		public Filter Add(Filter value)
		{
			// BinarySearch relies on the sorted order, and a negative result is the bitwise
			// complement of the insertion point. Example: with [Equal 'a', Contain 'b'], adding
			// Start_With 'c' returns ~1, so it is inserted at index 1, between the two.
			int intIndex = _lstEntries.BinarySearch(value);
			if (intIndex < 0)
			{
				intIndex = ~intIndex;
				value._UpdateOwner(this);

				_lstEntries.Insert(intIndex, value);
				_fgParent.OnFilterChanged();
			}

			// When an equal filter is already present, nothing changes and no event is raised. The
			// argument is still returned, without an owner, rather than the stored instance.
			return value;
		}

		//***************************************************************
		// Event:			RemoveAt
		//***************************************************************
		public void RemoveAt(int index)
		{
			// When the last filter goes, the parent's Remove drops this column and raises
			// FilterChanged, and the call below raises it again; with HoldEvents set, both are
			// folded into one.
			_lstEntries[index]._UpdateOwner(null);

			_lstEntries.RemoveAt(index);
			if (_lstEntries.Count == 0)
			{
				_fgParent.Remove(_colOwner);
			}
			_fgParent.OnFilterChanged();
		}

		//***************************************************************
		// Event:			Remove
		//***************************************************************
		public void Remove(Filter value)
		{
			// The owner is cleared on the argument even if it is not in the list. Contains and
			// Remove match by CompareTo equality, so an equal but different instance is removed.
			value._UpdateOwner(null);

			if (_lstEntries.Contains(value))
			{
				_lstEntries.Remove(value);
				if (_lstEntries.Count == 0)
				{
					_fgParent.Remove(_colOwner);
				}
				_fgParent.OnFilterChanged();
			}
		}

		//***************************************************************
		// Event:			Contains
		//***************************************************************
		public bool Contains(Filter value)
		{
			return _lstEntries.Contains(value);
		}

		//***************************************************************
		// Event:			Clear
		//***************************************************************
		public void Clear()
		{
			// Always detaches this column from the parent and raises FilterChanged, even when the
			// list was already empty.
			foreach (Filter filterTest in _lstEntries)
				filterTest._UpdateOwner(null);

			_lstEntries.Clear();
			_fgParent.Remove(_colOwner);

			_fgParent.OnFilterChanged();
		}

		//***************************************************************
		// Event:			IndexOf
		//***************************************************************
		public int IndexOf(Filter value)
		{
			return _lstEntries.IndexOf(value);
		}

		//***************************************************************
		// Event:			GetEnumerator
		//***************************************************************
		public IEnumerator GetEnumerator()
		{
			return _lstEntries.GetEnumerator();
		}

		#region Data Definition

		private readonly FilterGroup _fgParent;
		private readonly Column _colOwner;
		private readonly List<Filter> _lstEntries = new List<Filter>();

		#endregion Data Definition
	}

	/// <summary>
	/// Maps each filtered column to its FilterCollection. DataRelation combines the filters within
	/// one column, and ColumnRelation combines the per-column results.
	/// </summary>
	public class FilterGroup : IEnumerable<KeyValuePair<Column, FilterCollection>>
	{
		public enum Relation
		{
			And,
			Or
		}


		//***************************************************************
		// Event:			Constructor
		//***************************************************************
		public FilterGroup()
		{
		}

		//***************************************************************
		// Event:			HoldEvents
		//***************************************************************
		public bool HoldEvents
		{
			// While true, changes only increase _nEventsOutstanding. Setting it back to false
			// raises a single FilterChanged if any changes were held, however many there were.
			get { return _bHoldEvents; }
			set
			{
				_bHoldEvents = value;
				if (!_bHoldEvents && _nEventsOutstanding > 0)
				{
					OnFilterChanged();
				}
			}
		}

		//***************************************************************
		// Event:			FilterChanged
		//***************************************************************
		public event EventHandler FilterChanged
		{
			add { _eventFilterChanged += value; }
			remove { _eventFilterChanged -= value; }
		}

		//***************************************************************
		// Event:			OnFilterChanged
		//***************************************************************
		protected internal virtual void OnFilterChanged()
		{
			// An override must call this base method, or FilterChanged and the HoldEvents counting
			// stop working.
			_OnFilterChanged();
		}

		//***************************************************************
		// Event:			ColumnRelation
		//***************************************************************
		public Relation ColumnRelation
		{
			get { return _relColumn; }
			set
			{
				// Both relation setters raise FilterChanged only when the value actually changes.
				if (_relColumn != value)
				{
					_relColumn = value;
					OnFilterChanged();
				}
			}
		}

		//***************************************************************
		// Event:			DataRelation
		//***************************************************************
		public Relation DataRelation
		{
			get { return _relData; }
			set
			{
				if (_relData != value)
				{
					_relData = value;
					OnFilterChanged();
				}
			}
		}

		//***************************************************************
		// Event:			Version
		//***************************************************************
		public int Version
		{
			// Bumped when a column is added to or removed from the group. It does not change when
			// filters within a column change, or on Clear.
			get { return _nVersion; }
		}

		//***************************************************************
		// Event:			Count
		//***************************************************************
		public int Count
		{
			get { return _dictEntries.Count; }
		}

		//***************************************************************
		// Event:		IsMatch
		//***************************************************************
		public bool IsMatch(Row rowTest)
		{
			// Example: with ColumnRelation And and DataRelation Or, column A holding f1 and f2 and
			// column B holding f3 gives (f1 or f2) and f3. An empty group matches every row under
			// ColumnRelation And and none under Or.
			int intColMatches = 0;
			int intMatches;

			foreach (KeyValuePair<Column, FilterCollection> tbTest in _dictEntries)
			{
				intMatches = 0;
				foreach (Filter filterTest in tbTest.Value)
				{
					if (filterTest.IsMatch(rowTest))
					{
						intMatches++;
						// Under Or, the first matching filter settles the column, so later filters
						// are skipped.
						if (_relData == Relation.Or)
							break;
					}
				}


				if (_relData == Relation.And)
				{
					// Under And, the column counts only if every one of its filters matched.
					if (intMatches == tbTest.Value.Count)
						intColMatches++;
				}
				else
				{
					if (intMatches > 0)
					{
						intColMatches++;
						// The early exit across columns is taken only on the DataRelation Or path.
						// Under DataRelation And, every column is evaluated, with the same result.
						if (_relColumn == Relation.Or)
							break;
					}
				}
			}

			if (_relColumn == Relation.And)
			{
				return intColMatches == _dictEntries.Count;
			}
			else
			{
				return intColMatches > 0;
			}
		}

		//***************************************************************
		// Event:		IsMatch
		//***************************************************************
		public bool IsMatch(Column colTest, Row rowTest)
		{
			int intMatches = 0;

			FilterCollection collFilters;
			if (_dictEntries.TryGetValue(colTest, out collFilters))
			{
				intMatches = 0;
				foreach (Filter filterTest in collFilters)
				{
					if (filterTest.IsMatch(rowTest))
					{
						intMatches++;
						if (_relData == Relation.Or)
							break;
					}
				}
			}

			// A column without filters gives false. When intMatches is 0, the && stops before
			// collFilters, which is null for an unknown column, is read.
			return intMatches > 0 && (_relData == Relation.Or || intMatches == collFilters.Count);
		}

		//***************************************************************
		// Event:			Add
		//***************************************************************
		public FilterCollection Add(Column colValue)
		{
			// Get-or-create. Creating a collection bumps Version but raises no FilterChanged; the
			// event comes when a filter is added to it.
			FilterCollection collFilter = null;

			if (!_dictEntries.TryGetValue(colValue, out collFilter))
			{
				collFilter = new FilterCollection(this, colValue);
				_dictEntries.Add(colValue, collFilter);

				_nVersion++;
			}

			return collFilter;
		}

		//***************************************************************
		// Event:			Remove
		//***************************************************************
		public void Remove(Column colValue)
		{
			// FilterChanged is raised before Version is bumped, so handlers still see the old
			// Version.
			if (_dictEntries.ContainsKey(colValue))
			{
				_dictEntries.Remove(colValue);
				OnFilterChanged();

				_nVersion++;
			}
		}

		//***************************************************************
		// Event:			Contains
		//***************************************************************
		public bool Contains(Column colValue)
		{
			return _dictEntries.ContainsKey(colValue);
		}

		//***************************************************************
		// Event:			Item(column)
		//***************************************************************
		public FilterCollection this[Column colValue]
		{
			// Reading the indexer creates an entry for an unknown column; Contains tests for a
			// column without adding one.
			get { return Add(colValue); }
		}

		//***************************************************************
		// Event:			GetEnumerator
		//***************************************************************
		public IEnumerator<KeyValuePair<Column, FilterCollection>> GetEnumerator()
		{
			return _dictEntries.GetEnumerator();
		}

		//***************************************************************
		// Event:			GetEnumerator
		//***************************************************************
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _dictEntries.GetEnumerator();
		}

		//***************************************************************
		// Event:			Clear
		//***************************************************************
		public void Clear()
		{
			// Drops all columns without raising FilterChanged or bumping Version, and leaves the
			// removed filters' owners set.
			_dictEntries.Clear();
		}

		//***************************************************************
		// Event:			SyncColumns
		//***************************************************************
		public bool SyncColumns(Interfaces.IColumnCollection ccSource)
		{
			// Bad columns are queued and removed after the loop, because a Dictionary cannot be
			// changed while it is being enumerated. An entry goes when the source has no column
			// with that ID, or when the stored column's ColumnType differs from the source
			// column's. One FilterChanged is raised if anything was removed.
			Queue<Column> queueBad = new Queue<Column>();
			bool bChanged = false;

			Column columnTest;
			foreach (KeyValuePair<Column, FilterCollection> tbTest in _dictEntries)
			{
				columnTest = ccSource.FindID(tbTest.Key.ID);

				if (columnTest == null)
				{
					queueBad.Enqueue(tbTest.Key);
					bChanged = true;
				}
				else if (tbTest.Value.Column.ColumnType != columnTest.ColumnType)
				{
					queueBad.Enqueue(tbTest.Key);
					bChanged = true;
				}
			}

			while (queueBad.Count > 0)
				_dictEntries.Remove(queueBad.Dequeue());

			if (bChanged)
				OnFilterChanged();

			return bChanged;
		}

		/// <summary>
		/// Builds a quick search. It sets both relations to Or without raising events, clears the
		/// group, and adds a Contain filter for strFilter on each Text column, so a row matches
		/// when any text column contains the text. Each added filter raises FilterChanged unless
		/// HoldEvents is set. An empty strFilter becomes a null value, and Contain with empty text
		/// never matches, so then no row matches.
		/// </summary>
		public void SetAutoQuery(Interfaces.ICellSource rsSource, string strFilter)
		{
			_relColumn = Relation.Or;
			_relData = Relation.Or;

			Clear();
			foreach (Column col in rsSource.Columns)
			{
				if (col.ColumnType == Column.StorageType.Text)
				{
					this.Add(col).Add(Filter.Comparison.Contain, strFilter);
				}
			}
		}

		private void _OnFilterChanged()
		{
			if (_bHoldEvents)
			{
				_nEventsOutstanding++;
			}
			else
			{
				// The outstanding count is reset whenever an event actually fires, so releasing
				// HoldEvents right after a delivered event raises nothing more.
				_nEventsOutstanding = 0;
				if (_eventFilterChanged != null)
					_eventFilterChanged(this, EventArgs.Empty);
			}
		}

		#region Data Definition

		private readonly Dictionary<Column, FilterCollection> _dictEntries = new Dictionary<Column, FilterCollection>();

		private event EventHandler _eventFilterChanged;

		private Relation _relColumn;
		/// <summary>
		/// _relColumn starts as And, the enum's first member, while _relData starts as Or.
		/// </summary>
		private Relation _relData = Relation.Or;

		private int _nVersion;
		private int _nEventsOutstanding;
		private bool _bHoldEvents;
		#endregion Data Definition
	}
}
