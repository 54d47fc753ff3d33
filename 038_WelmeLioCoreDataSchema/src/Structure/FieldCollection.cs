using WelmeLio.Core.Data.Schema.Shared;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Events;
using System;
using System.Collections.Generic;
using System.Collections;

namespace WelmeLio.Core.Data.Schema.Structure
{
	/// <summary>
	/// Typed collection of <see cref="Field"/> objects describing the fields within a table.
	/// </summary>
	public class FieldCollection : IFieldCollection, IEnumerable, IEnumerable<Field>
    {
        // Containing Table for fields collection
        private readonly IFieldContainerInt _fieldContainer;

        // Contained fields
        private readonly List<Field> _afldFields = new List<Field>();

		/// <summary>
		/// Create a new <see cref="FieldCollection"/>.
		/// </summary>
		internal FieldCollection(IFieldContainerInt etOwner)
		{
			_fieldContainer = etOwner;
		}

		/// <summary>
		/// Create a new <see cref="FieldCollection"/> based on an array of <see cref="FieldRecord"/>s.
		/// </summary>
		/// <param name="etOwner"></param>
		/// <param name="lstFields"></param>
		internal FieldCollection(IFieldContainerInt etOwner, IEnumerable<FieldRecord> lstFields)
		{
            // Ordinals follow the order in which the sequence is enumerated, starting at 0.
            int intOrdinal = 0;

			_fieldContainer = etOwner;

			// Records are not name-checked here, so duplicate names in the input are kept as they
			// are; name lookups then return only the first match.
			foreach (FieldRecord recData in lstFields)
			{
				Field fldRecord = new Field(intOrdinal, recData);

				fldRecord.SetParent(this);
				_afldFields.Add(fldRecord);

                intOrdinal++;
			}
		}

		// Properties -------------------------------------------------------------------

		/// <summary>The number of <see cref="Field"/> objects in the collection.</summary>
		public int Count
		{
			get { return this._afldFields.Count; }
		}

		/// <summary>Access a specific field by index.</summary>
		public Field this[int intIndex]
		{
			get { return _afldFields[intIndex]; }
		}

        /// <summary>Access a specific field by index.</summary>
        IField IFieldCollection.this[int intIndex]
        {
            get { return _afldFields[intIndex]; }
        }

		/// <summary>Access a specific field by name.</summary>
		/// <remarks>Performs a case-insensitive search.</remarks>
		public Field this[string strName]
		{
			// An unknown name gives IndexOf -1, and the list then throws
			// ArgumentOutOfRangeException; use Find to get null instead.
			get { return _afldFields[IndexOf(strName)]; }
		}

		// Methods ----------------------------------------------------------------------

		/// <summary>Add a new field of type <see cref="FieldType.VarChar"/> to the collection.</summary>
		public Field Add(string strName)
		{
			_CheckName(strName);     // Throws if conflict
			// Count is the correct ordinal because the field is appended at the end.
			Field fldAdd = new Field(_afldFields.Count, new FieldRecord(strName, FieldType.VarChar));
			fldAdd.SetParent(this);
			_afldFields.Add(fldAdd);

			this._fieldContainer.OnFieldChanged(FieldChangeArgs.Action.Added, fldAdd);

			return fldAdd;
		}

		/// <summary>Insert a new field of type <see cref="FieldType.VarChar"/> into the collection.</summary>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="intIndex"/> is less than zero or greater than the <see cref="Count"/>.</exception>
		public Field Insert(int intIndex, string strName)
		{
			_CheckName(strName);     // Throws if conflict
			// The ordinal given here is provisional; _SetOrdinals below renumbers from intIndex,
			// the new field's position, onward.
			Field fldAdd = new Field(_afldFields.Count, new FieldRecord(strName, FieldType.VarChar));
			fldAdd.SetParent(this);
			// An out-of-range index throws here, after the name check but before any event is
			// raised, so the collection is left unchanged.
			_afldFields.Insert(intIndex, fldAdd);
			_SetOrdinals(intIndex);

			this._fieldContainer.OnFieldChanged(FieldChangeArgs.Action.Added, fldAdd);

			return fldAdd;
		}

		/// <summary>Remove a field from the collection.</summary>
		public void Remove(Field fldRemove)
		{
			int intIndex = IndexOf(fldRemove);
			if (intIndex != -1)
			{
				_afldFields.RemoveAt(intIndex);
				// The parent is cleared before the Removed event, so handlers receive a detached
				// field whose setters throw. The remaining ordinals are corrected only after the
				// handlers have run.
				fldRemove.SetParent(null);

				this._fieldContainer.OnFieldChanged(FieldChangeArgs.Action.Removed, fldRemove);

				// Fields after the removed one shift down by one, e.g. removing index 1 of 4
				// renumbers the former 2 and 3 to 1 and 2.
				_SetOrdinals(intIndex);
			}
		}

		/// <summary>Remove a field from the collection by name.</summary>
		/// <remarks>Performs a case-insensitive search.</remarks>
		public void Remove(string strName)
		{
			int intIndex = IndexOf(strName);
			if (intIndex != -1)
			{
                Field fldRemove = _afldFields[intIndex];

                _afldFields.RemoveAt(intIndex);
				fldRemove.SetParent(null);

				this._fieldContainer.OnFieldChanged(FieldChangeArgs.Action.Removed, fldRemove);

				_SetOrdinals(intIndex);
			}
		}

		/// <summary>Find a field by name.</summary>
		/// <remarks>
		///		<para>Returns null if no column can be found by name, rather than throwing an exception.</para>
		///		<para>Performs a case-insensitive search.</para>
		/// </remarks>
		public Field Find(string strName)
		{
			int intIndex = IndexOf(strName);
			if (intIndex != -1)
				return _afldFields[intIndex];
			else
				return null;
		}

        /// <summary>Find a field by name.</summary>
        /// <remarks>
        ///		<para>Returns null if no column can be found by name, rather than throwing an exception.</para>
        ///		<para>Performs a case-insensitive search.</para>
        /// </remarks>
        IField IFieldCollection.Find(string strName)
        {
            return this.Find(strName);
        }

		/// <summary>
		/// Determine whether a field exists by name.
		/// </summary>
		/// <remarks>
		/// <para>Performs a case-insensitive search.</para>
		/// </remarks>
		public bool Contains(string strName)
		{
			return IndexOf(strName) != -1;
		}

		/// <summary>Find the index of a field.</summary>
		/// <remarks>
		/// <para>Returns -1 if the field could not be found</para>
		/// </remarks>
		public int IndexOf(Field fdFind)
		{
			return _afldFields.IndexOf(fdFind);
		}

		/// <summary>Find the index of a field by name.</summary>
		/// <remarks>
		///		<para>Returns -1 if the field could not be found</para>
		///		<para>Performs a case-insensitive search.</para>
		/// </remarks>
		public int IndexOf(string strName)
		{
			return _afldFields.FindIndex(
				fld => string.Compare(strName, fld.Name, StringComparison.OrdinalIgnoreCase) == 0
				);

		}

		/// <summary>Enumerate the collection of object.</summary>
		public IEnumerator<Field> GetEnumerator()
		{
			// The cast boxes List<Field>.Enumerator; the enumerator still throws if the list
			// changes while it is being enumerated.
			return this._afldFields.GetEnumerator();
		}

		/// <summary>Returns an <see cref="IEnumerator"/> that enumerates the <see cref="FieldCollection"/>.</summary>
		/// <returns>An <see cref="IEnumerator"/> that enumerates the <see cref="FieldCollection"/>.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this._afldFields.GetEnumerator();
		}

		// Internals -----------------------------------------------------------------

		// Check that a name does not conflict with exising fields. Throws DuplicateNameException if
		// there is a conflict.
		internal void _CheckName(string strName)
		{
			// Ordinal, case-insensitive match: "Name" and "NAME" conflict. A null name conflicts
			// only with an existing null name.
			Field fldFound = _afldFields.Find(fld => string.Compare(strName, fld.Name, StringComparison.OrdinalIgnoreCase) == 0);

			if (fldFound != null)
				throw new System.Data.DuplicateNameException($"A field with the name '{strName}' already exists.");
		}

		// Called from Field when a field is changed.
		internal void FieldChanged(Field fldChange)
		{
			this._fieldContainer.OnFieldChanged(FieldChangeArgs.Action.Changed, fldChange);
		}

		// Move a field up one position in the ordinal positions. Ignore if already at first.
		internal bool _RowMoveUp(Field sdrMove)
		{
			int intIndex = this._afldFields.IndexOf(sdrMove);

			// -1 already fails the intIndex > 0 test, so the first check is redundant, but it
			// states the not-found case outright.
			if (intIndex != -1 && intIndex > 0)
			{
				this._afldFields.RemoveAt(intIndex);
				// A move is reported as Removed followed by Added rather than as a single Changed,
				// so listeners that track position can rebuild from those two events.
				this._fieldContainer.OnFieldChanged(FieldChangeArgs.Action.Removed, sdrMove);

				this._afldFields.Insert(intIndex - 1, sdrMove);
				// Only the two swapped slots change position, but renumbering runs from the upper
				// one to the end, e.g. moving index 3 up renumbers 2 onward.
				_SetOrdinals(intIndex - 1);
				this._fieldContainer.OnFieldChanged(FieldChangeArgs.Action.Added, sdrMove);

				return true;
			}
			else
				return false;
		}

		// Move a field down one position in the ordinal positions. Ignore if already at last.
		internal bool _RowMoveDown(Field sdrMove)
		{
			int intIndex = this._afldFields.IndexOf(sdrMove);

			if (intIndex != -1 && intIndex < this._afldFields.Count - 1)
			{
				this._afldFields.RemoveAt(intIndex);
				this._fieldContainer.OnFieldChanged(FieldChangeArgs.Action.Removed, sdrMove);

				this._afldFields.Insert(intIndex + 1, sdrMove);
				// Starts at the field's old index, which now holds the neighbour that moved up
				// into it.
				_SetOrdinals(intIndex);
				this._fieldContainer.OnFieldChanged(FieldChangeArgs.Action.Added, sdrMove);

				return true;
			}
			else
                return false;
		}

		// Set ordinals beginning at a specific position. Called when the ordinals have changed for some
		// reason, e.g. a column removed.
		internal void _SetOrdinals(int intStartIndex)
		{
			// Ordinals must equal list indexes; every structural change calls this from the first
			// affected position.
			for (int intIndex = intStartIndex; intIndex < _afldFields.Count; intIndex++)
				_afldFields[intIndex].Ordinal = intIndex;
		}
	}
}
