/*
 * Wraps a row together with a RowAccessor so the row can be matched by value in hashed
 * collections. The hash is computed once in the constructor. The row's cells should therefore stay
 * unchanged while the wrapper is stored as a key. Equals rejects on a hash mismatch first and only
 * then runs the full column comparison.
 */
using System;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation.Interface;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation {
	// Generic comparable record, used in matching rows.
	public class RowCompRef : IRowCompRef {
		#region Constructor(s)
		public RowCompRef(RowAccessor rowAccessor, Row rowRef) {
			_rowAccessor = rowAccessor;
			_rowRef = rowRef;
			_intHashCode = _rowAccessor.RowHashCode(_rowRef);
		}
		#endregion

		#region Properties
		public Row Row { get { return _rowRef; } }
		public int Count { get { return _rowAccessor.Count; } }
		public int HashCode { get { return _intHashCode; } }
		#endregion

		#region IRowCompRef Base Access Methods
		public string GetText(int index) { return _rowRef[_rowAccessor[index]]; }
		public IComparable GetValue(int index) { return _rowAccessor.GetValue(index, _rowRef); }
		#endregion

		// Specialized members: Equality, comparison, and hashing functions.
		public override bool Equals(object obj) {
			if (obj == null) return false;
			RowCompRef rcsCast = obj as RowCompRef;
			if (rcsCast != null) {
				// Unequal cached hashes settle the case without comparing any columns.
				if (HashCode != rcsCast.HashCode)
					return false;
				return _rowAccessor.Compare(_rowRef, rcsCast._rowRef) == 0;
			} else
				return false;
		}
		public override int GetHashCode() { return _intHashCode; }

		#region Private Data Structure(s)
		private readonly Row _rowRef;
		private readonly RowAccessor _rowAccessor;
		private readonly int _intHashCode;
		#endregion
	}
}
