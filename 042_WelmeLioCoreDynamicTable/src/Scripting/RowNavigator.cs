/*
 * Keeps a cursor over a report source's rows, or over a fixed array of rows when one is given,
 * with -1 meaning no current row. Every move goes through _SetPosition. It handles out-of-range
 * targets according to a RangeAction, returns false when the target was out of range, and raises
 * PositionChanged only when the index actually changes.
 */
namespace WelmeLio.Core.DynamicTable.Scripting
{
	public class RowNavigator
	{
		public RowNavigator(WelmeLio.Core.DynamicTable.Interfaces.IReportSource dtSource)
		{
			_reportSource = dtSource;
		}

		/// <summary>
		/// With a subset, Position, Count and CurrentRow all refer to the array, not to the
		/// source's Rows.
		/// </summary>
		public RowNavigator(WelmeLio.Core.DynamicTable.Interfaces.IReportSource dtSource, WelmeLio.Core.DynamicTable.ReportSource.Row[] arowSubset)
		{
			_reportSource = dtSource;
			_arowSubset = arowSubset;
		}

		public WelmeLio.Core.DynamicTable.Interfaces.IReportSource ReportSource
		{
			get { return _reportSource; }
		}

		public int Position
		{
			get { return _nCurrentRow; }
		}

		/// <summary>
		/// Reads at the current index with no range check, so callers test IsCurrentValid first, as
		/// ReportSourceTokenResolver does.
		/// </summary>
		public WelmeLio.Core.DynamicTable.ReportSource.Row CurrentRow
		{
			get
			{
				if (_arowSubset == null)
				{
					return _reportSource.Rows[_nCurrentRow];
				}
				else
				{
					return _arowSubset[_nCurrentRow];
				}
			}
		}

		public int Count
		{
			get
			{
				if (_arowSubset == null)
				{
					return _reportSource.Rows.Count;
				}
				else
				{
					return _arowSubset.Length;
				}
			}
		}

		protected internal virtual void OnPositionChanged(int intOldIndex, int intNewIndex)
		{
			if (_eventPositionChanged != null)
				_eventPositionChanged(this, new WelmeLio.Core.DynamicTable.Events.PositionChangeEventArgs(intOldIndex, intNewIndex));
		}

		public event WelmeLio.Core.DynamicTable.Events.PositionChangeEventHandler PositionChanged
		{
			add { _eventPositionChanged += value; }
			remove { _eventPositionChanged -= value; }
		}

		//---------------------------------------------------------
		// Navigation methods
		//---------------------------------------------------------

		public bool MoveFirst()
		{
			// On an empty source, Clip first yields 0; since 0 >= Count it then becomes Count - 1
			// = -1, so MoveFirst returns false and the position stays -1.
			return _SetPosition(0, RangeAction.Clip);
		}

		/// <summary>
		/// Past the last row, the position becomes -1 and false is returned. The start position is
		/// -1, so the first MoveNext lands on row 0; calling it again after it returned false also
		/// lands on row 0.
		/// </summary>
		public bool MoveNext()
		{
			return _SetPosition(_nCurrentRow + 1, RangeAction.Invalid);
		}

		public bool MovePrevious()
		{
			return _SetPosition(_nCurrentRow - 1, RangeAction.Invalid);
		}

		public bool MoveLast()
		{
			return _SetPosition(Count - 1, RangeAction.Clip);
		}


		/// <summary>
		/// The out-of-range result is discarded, and an invalid target leaves the position at -1.
		/// </summary>
		public void MoveTo(int nNewPos)
		{
			_SetPosition(nNewPos, RangeAction.Invalid);
		}

		public bool CanMoveBack()
		{
			return (_nCurrentRow > 0);
		}

		public bool CanMoveForward()
		{
			return (_nCurrentRow < (Count - 1));
		}

		public bool IsCurrentValid()
		{
			return _nCurrentRow >= 0 && _nCurrentRow < Count;
		}

		/// <summary>
		/// When the source has columns and the cursor is invalid, moves to the first row; then
		/// returns whether a valid row is current.
		/// </summary>
		public bool CheckData()
		{
			if (_reportSource.Columns.Count > 0 && !IsCurrentValid())
			{
				_SetPosition(0, RangeAction.Clip);
			}
			return IsCurrentValid();
		}

		//---------------------------------------------------------
		// Private Methods
		//---------------------------------------------------------

		private bool _SetPosition(int intNewRow, RangeAction rangeAction)
		{
			bool bResult = true;

			// Both range checks run in turn, so a clipped value is checked again: on an empty
			// source, Clip turns -1 into 0, which then fails the upper check and ends at -1.
			if (intNewRow < 0)
			{
				switch (rangeAction)
				{
					case RangeAction.Invalid:
						intNewRow = -1;
						break;
					case RangeAction.Clip:
						intNewRow = 0;
						break;
					case RangeAction.Wrap:
						intNewRow = Count - 1;
						break;
				}

				bResult = false;
			}

			if (intNewRow >= Count)
			{
				switch (rangeAction)
				{
					case RangeAction.Invalid:
						intNewRow = -1;
						break;
					case RangeAction.Clip:
						intNewRow = Count - 1;
						break;
					case RangeAction.Wrap:
						intNewRow = 0;
						break;
				}

				bResult = false;
			}

			// PositionChanged is raised with the old and new index only when the index actually
			// changes.
			if (intNewRow != _nCurrentRow)
			{
				int intOldRow = _nCurrentRow;
				_nCurrentRow = intNewRow;

				OnPositionChanged(intOldRow, _nCurrentRow);
			}

			return bResult;
		}

		//---------------------------------------------------------
		// Private Data
		//---------------------------------------------------------

		private readonly WelmeLio.Core.DynamicTable.Interfaces.IReportSource _reportSource;

		private readonly WelmeLio.Core.DynamicTable.ReportSource.Row[] _arowSubset;

		private int _nCurrentRow = -1;

		private event WelmeLio.Core.DynamicTable.Events.PositionChangeEventHandler _eventPositionChanged;

		private enum RangeAction
		{
			Invalid,
			Clip,
			Wrap
		};
	}
}
