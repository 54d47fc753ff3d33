/*
 * Wraps a row for exact matching in the same way as RowCompRef, and adds a 64-bit SimHash of all
 * the row's column text for near-duplicate detection. The SimHash is computed lazily on first use
 * and cached. It is split into four 16-bit buckets. Similar treats two rows as near matches when
 * their SimHashes differ in at most three bits. Exact Equals and GetHashCode still rely on the
 * accessor's hash and Compare.
 */
using System;
using WelmeLio.Core.Encrypt.Hash.SimHash;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation.Interface;
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation {
	// Generic comparable record, used in matching rows.
	public class RowCompRefSim : IRowCompRef {
		#region Constructor(s)
		public RowCompRefSim(RowAccessor rowAccessor, Row rowRef) {
			_rowAccessor = rowAccessor;
			_rowRef = rowRef;
			_intHashCode = _rowAccessor.RowHashCode(_rowRef);
		}
		#endregion

		#region Properties
		public Row Row { get { return _rowRef; } }
		public int Count { get { return _rowAccessor.Count; } }
		public int HashCode { get { return _intHashCode; } }
		/// <summary>
		/// Computed from GetAllText on the first read and then kept for the wrapper's lifetime.
		/// </summary>
		public ulong SimHashCode {
			get {
				if (!_simHash.HasValue)
					_simHash = SimHash.Compute(_rowAccessor.GetAllText(_rowRef));

				return _simHash.Value;
			}
		}

		/// <summary>
		/// The buckets take bits 0-15, 16-31, 32-47 and 48-63. For 0x0001000200030004 they are 4,
		/// 3, 2 and 1. Two codes within distance 3 can differ in at most three buckets, so they
		/// share at least one bucket exactly.
		/// </summary>
		public ushort SimHashBucket0 { get { return (ushort)SimHashCode; } }
		public ushort SimHashBucket1 { get { return (ushort)(SimHashCode >> 16); } }
		public ushort SimHashBucket2 { get { return (ushort)(SimHashCode >> 32); } }
		public ushort SimHashBucket3 { get { return (ushort)(SimHashCode >> 48); } }
		#endregion

		#region IRowCompRef Base Access Methods
		public string GetText(int index) { return _rowRef[_rowAccessor[index]]; }
		public IComparable GetValue(int index) { return _rowAccessor.GetValue(index, _rowRef); }

		// HammingDistance.
		public int Distance(RowCompRefSim rowComp) {
			return SimHash.HammingDistance(SimHashCode, rowComp.SimHashCode);
		}

		// True when the Hamming distance is 3 or less.
		public bool Similar(RowCompRefSim rowComp) {
			// Both wrappers' SimHashes are computed here if they have not been read yet.
			return SimHash.HammingDistance(SimHashCode, rowComp.SimHashCode) <= 3;
		}
		#endregion

		// Specialized members: Equality, comparison, and hashing functions.
		public override bool Equals(object obj) {
			if (obj == null) return false;
			RowCompRefSim rcsCast = obj as RowCompRefSim;
			if (rcsCast != null) {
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
		/// <summary>
		/// Stays null until SimHashCode is first read.
		/// </summary>
		private ulong? _simHash;
		#endregion
	}
}
