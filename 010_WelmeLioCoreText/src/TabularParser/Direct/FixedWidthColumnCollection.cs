using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.TabularParser.Direct
{
	/// <summary>
	/// Column positions are kept sorted ascending with no duplicates. Positions must be above 0 and
	/// below int.MaxValue. Others are dropped without an event.
	/// </summary>
	public class FixedWidthColumnCollection : IEnumerable<int>
	{
		#region Constructors

		/// <summary>Constructor.</summary>
		public FixedWidthColumnCollection() : base()
		{
		}

		/// <summary>Constructor.</summary>
		public FixedWidthColumnCollection(IEnumerable<int> enumColumnPositions) : this()
		{
			Add(enumColumnPositions);
		}

		#endregion

		#region Public properties

		public int Count
		{
			get { return (_lstColumnPositions.Count); }
		}

		public int this[int intIndex]
		{
			get { return (_lstColumnPositions[intIndex]); }
		}

		#endregion

		#region Public events

		public event EventHandler PositionsChanged
		{
			add { _positionsChanged += value; }
			remove { _positionsChanged -= value; }
		}

		#endregion

		#region IEnumerable

		public IEnumerator<int> GetEnumerator()
		{
			return _lstColumnPositions.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _lstColumnPositions.GetEnumerator();
		}

		#endregion

		#region Public methods

		/// <summary>Adds a set of column positions to the collection.</summary>
		public void Add(IEnumerable<int> enumColumnPositions)
		{
			foreach (int intPosition in enumColumnPositions)
				Add(intPosition);
		}

		/// <summary>Adds a column position to the collection.</summary>
		public void Add(int intPosition)
		{
			// Must fit inside single line.
			if ((intPosition > 0) && (intPosition < _intMaxLineWidth))
			{
				// BinarySearch is valid only because the list stays sorted.
				int intIndex = _lstColumnPositions.BinarySearch(intPosition);

				// Binary search miss will return negative.
				if (intIndex < 0)
				{
					// The complement of a miss is the insertion point, which keeps the list
					// sorted. A duplicate adds nothing and raises no event.
					_lstColumnPositions.Insert(~intIndex, intPosition);
					OnPositionsChanged();
				}
			}
		}

		/// <summary>Removes a column position from the collection.</summary>
		public void Remove(int intPosition)
		{
			int intIndex = _lstColumnPositions.BinarySearch(intPosition);

			// Must be exact place.
			if (intIndex >= 0)
			{
				_lstColumnPositions.RemoveAt(intIndex);
				OnPositionsChanged();
			}
		}

		/// <summary>Removes positioned column position from the collection.</summary>
		public void RemoveAt(int intIndex)
		{
			if (IndexInRange(intIndex))
			{
				_lstColumnPositions.RemoveAt(intIndex);
				OnPositionsChanged();
			}
		}

		/// <summary>Clears the entire collection.</summary>
		public void Clear()
		{
			// Clearing an empty collection raises no event.
			if (_lstColumnPositions.Count > 0)
			{
				_lstColumnPositions.Clear();
				OnPositionsChanged();
			}
		}

		/// <summary>Get an index position given a default.</summary>
		/// <returns>Given index position if in range, otherwise given default (not inferred).</returns>
		public int GetInRange(int intIndex, int intDefault)
		{
			if (intIndex >= _lstColumnPositions.Count)
				return (intDefault);

			if (intIndex < 0)
				return (intDefault);

			return (_lstColumnPositions[intIndex]);
		}

		/// <summary>Checks for existence of the column position, returns boolean.</summary>
		public bool Contains(int intPosition)
		{
			return (!(IndexOf(intPosition) == -1));
		}

		/// <summary>Returns the index position of the given column position, or -1.</summary>
		public int IndexOf(int intPosition)
		{
			int intIndex = _lstColumnPositions.BinarySearch(intPosition);

			// Return on direct find.
			if (intIndex >= 0)
				return intIndex;

			return (-1);
		}

		/// <summary>
		/// Returns the index of the position nearest to intPosition. With fewer than two positions
		/// it returns 0, even for an empty collection, and leaves bExact unchanged. With {10, 20}:
		/// 14 gives index 0 (4 &lt; 6), 15 ties to index 1, and 25 gives index 1.
		/// </summary>
		public int NearestIndex(int intPosition, ref bool bExact)
		{
			if (_lstColumnPositions.Count < 2)
				return (0);

			int intIndex = _lstColumnPositions.BinarySearch(intPosition);

			// Return on direct find.
			if (intIndex >= 0)
			{
				bExact = true;
				return intIndex;
			}
			bExact = false;

			// We use the binary lower bound for shortest distance.
			intIndex = ~intIndex;
			// Clamping keeps both bounds inside the list when the insertion point is at either
			// end.
			int intLB = Math.Max(intIndex - 1, 0);
			int intUB = Math.Min(intIndex, _lstColumnPositions.Count - 1);

			// UB close, LB equal far
			if ((intPosition - _lstColumnPositions[intLB]) < (_lstColumnPositions[intUB] - intPosition))
				return (intLB);

			return (intUB);
		}

		/// <summary>Checks whether the index is within the collection.</summary>
		public bool IndexInRange(int intIndex)
		{
			return ((intIndex >= 0) && (intIndex < _lstColumnPositions.Count));
		}

		#endregion

		#region Protected methods

		protected virtual void OnPositionsChanged()
		{
			_positionsChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Fields and properties

		#region Event member fields

		private EventHandler _positionsChanged;

		#endregion

		#region Private member fields

		private readonly List<int> _lstColumnPositions = new List<int>();
		private readonly int _intMaxLineWidth = int.MaxValue;

		#endregion

		#endregion
	}
}
