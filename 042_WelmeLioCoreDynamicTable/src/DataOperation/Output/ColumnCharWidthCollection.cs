using System;
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.DataOperation.Output
{
	/// <summary>
	/// Defines an object describing the root width of output
	/// </summary>
	public class ColumnCharWidthCollection
	{
		/// <summary>
		/// Maps a column ID to its character width. Only positive widths are stored; a width of
		/// zero or less removes the entry.
		/// </summary>
		private readonly Dictionary<ulong, int> _dictCharWidths;
		private int _intTotalWidth;

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnCharWidthCollection"/> class.
		/// </summary>
		public ColumnCharWidthCollection()
		{
			_dictCharWidths = new Dictionary<ulong, int>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnCharWidthCollection"/> class.
		/// </summary>
		/// <param name="ccwcClone">The CCWC clone.</param>
		public ColumnCharWidthCollection(ColumnCharWidthCollection ccwcClone)
			: this()
		{
			foreach (KeyValuePair<ulong, int> kpPair in ccwcClone._dictCharWidths)
			{
				_dictCharWidths.Add(kpPair.Key, kpPair.Value);
				// The total is rebuilt from the copied widths, not copied across.
				_intTotalWidth += kpPair.Value;
			}
		}

		/// <summary>
		/// Gets the total width.
		/// </summary>
		/// <value>The total width.</value>
		public int TotalWidth
		{
			get { return _intTotalWidth; }
		}

		/// <summary>
		/// Gets or sets the character width of the specified column.
		/// </summary>
		public int this[Column column]
		{
			get
			{
				int intChars;

				if (_dictCharWidths.TryGetValue(column.ID, out intChars))
				{
					return intChars;
				}
				return 0;
			}
			set
			{
				this.UpdateColumn(column.ID, value);
			}
		}

		#region Make use of this collection re-useable

		/// <summary>
		/// Adds the specified column.
		/// </summary>
		/// <param name="column">The column.</param>
		/// <param name="intWidth">Width of the int.</param>
		public void Add(Column column, int intWidth)
		{
			this.UpdateColumn(column.ID, intWidth);
		}

		/// <summary>
		/// Adds the specified CCWC clone.
		/// </summary>
		/// <param name="ccwcClone">The CCWC clone.</param>
		public void Add(ColumnCharWidthCollection ccwcClone)
		{
			foreach (KeyValuePair<ulong, int> kpPair in ccwcClone._dictCharWidths)
			{
				this.UpdateColumn(kpPair.Key, kpPair.Value);
			}
		}

		/// <summary>
		/// Adds the expand.
		/// </summary>
		/// <param name="column">The column.</param>
		/// <param name="intWidth">Width of the int.</param>
		public bool AddExpand(Column column, int intWidth)
		{
			return this.UpdateExpandColumn(column.ID, intWidth);
		}

		/// <summary>
		/// Removes the specified column.
		/// </summary>
		/// <param name="column">The column.</param>
		public void Remove(Column column)
		{
			int intChars;

			if (!_dictCharWidths.TryGetValue(column.ID, out intChars))
			{
				intChars = 0;
			}

			// Removing a column that has no width leaves the total unchanged.
			_intTotalWidth -= intChars;
			_dictCharWidths.Remove(column.ID);
		}

		/// <summary>
		/// Adds to all.
		/// </summary>
		/// <param name="intAmount">The amount added to each column.</param>
		public void AddToAll(int intAmount)
		{
			List<ulong> lstColumnIDs;

			lstColumnIDs = new List<ulong>(_dictCharWidths.Keys);

			foreach (ulong ulID in lstColumnIDs)
			{
				// The keys are copied first because changing a dictionary value while enumerating
				// its keys throws. A resulting width of zero or less removes the entry.
				UpdateColumn(ulID, Math.Max(0, _dictCharWidths[ulID] + intAmount));
			}
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			_dictCharWidths.Clear();
			_intTotalWidth = 0;
		}

		/// <summary>
		/// Determines whether the specified column contains column.
		/// </summary>
		/// <param name="column">The column.</param>
		/// <returns>
		/// 	<c>true</c> if the specified column contains column; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(Column column)
		{
			return _dictCharWidths.ContainsKey(column.ID);
		}
		#endregion

		#region Update dictionary of character width lists

		/// <summary>
		/// Updates the column.
		/// </summary>
		/// <param name="unColID">The column ID.</param>
		/// <param name="intNewChars">The new character width.</param>
		private void UpdateColumn(ulong unColID, int intNewChars)
		{
			int intOldChars;

			if (!_dictCharWidths.TryGetValue(unColID, out intOldChars))
			{
				intOldChars = 0;
			}

			if (intOldChars != intNewChars)
			{
				// The total is adjusted by the difference. Example: a change from 5 to 8 adds 3;
				// setting 0 subtracts the old width and drops the entry.
				_intTotalWidth -= intOldChars;
				_intTotalWidth += intNewChars;

				if (intNewChars > 0)
				{
					_dictCharWidths[unColID] = intNewChars;
				}
				else
				{
					_dictCharWidths.Remove(unColID);
				}
			}
		}

		/// <summary>
		/// Updates the expand column.
		/// </summary>
		/// <param name="unColID">The column ID.</param>
		/// <param name="intNewChars">The new character width.</param>
		private bool UpdateExpandColumn(ulong unColID, int intNewChars)
		{
			bool bExpand;
			int intOldChars;

			bExpand = false;

			if (!_dictCharWidths.TryGetValue(unColID, out intOldChars))
			{
				intOldChars = 0;
			}

			// The width only grows: returns true when the new width is larger, and otherwise
			// changes nothing.
			if (intNewChars > intOldChars)
			{
				_intTotalWidth -= intOldChars;
				_intTotalWidth += intNewChars;
				_dictCharWidths[unColID] = intNewChars;
				bExpand = true;
			}

			return bExpand;
		}

		#endregion
	}
}
