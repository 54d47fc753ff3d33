using WelmeLio.Core.Data.Schema.Shared;
using WelmeLio.Core.Data.Schema.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections;

namespace WelmeLio.Core.Data.Schema.Model
{
	/// <summary>
	/// Typed collection of <see cref="Field"/> objects describing the fields within a table.
	/// </summary>
	public class FieldCollection : IFieldCollection, IEnumerable, IEnumerable<Field>
	{
		// Contained fields
		private readonly List<Field> _lstFields = new List<Field>();

		/// <summary>
		/// Create a new <see cref="FieldCollection"/> based on an array of <see cref="FieldRecord"/>s.
		/// </summary>
		/// <param name="afrFields"></param>
		public FieldCollection(FieldRecord[] afrFields)
		{
			// Unlike the IEnumerable overloads, this one throws on a null array when it reads
			// Length.
			for (int intIndex = 0; intIndex < afrFields.Length; intIndex++)
				_lstFields.Add(new Field(intIndex, afrFields[intIndex]));
		}

        /// <summary>
        /// Create a new <see cref="FieldCollection"/> based on a single <see cref="FieldRecord"/>.
        /// </summary>
        /// <remarks>
        /// Used when there is only one field to be documented, e.g. elements of a comma-delimited list.
        /// </remarks>
        public FieldCollection(FieldRecord frField)
        {
            _lstFields.Add(new Field(0, frField));
        }

		/// <summary>
		/// Create a new <see cref="FieldCollection"/> based on an array of <see cref="FieldRecord"/>s.
		/// </summary>
		/// <param name="lstFields"></param>
		internal FieldCollection(IEnumerable<FieldRecord> lstFields)
		{
			int intOrdinal = 0;

			foreach (FieldRecord recData in lstFields)
			{
				_lstFields.Add(new Field(intOrdinal, recData));
				intOrdinal++;
			}
		}

		/// <summary>
		/// Create a new <see cref="FieldCollection"/> based on a collection of <see cref="Field"/>s.
		/// </summary>
		/// <param name="afldFields"></param>
		internal FieldCollection(IEnumerable<Field> afldFields)
		{
			// Existing fields and their ordinals are kept as they are, so the ordinals may not
			// match their positions in this collection.
			_lstFields.AddRange(afldFields);
		}

		// Properties -------------------------------------------------------------------

		/// <summary>The number of <see cref="Field"/> objects in the collection.</summary>
		public int Count
		{
			get { return this._lstFields.Count; }
		}

		/// <summary>Access a specific field by index.</summary>
		public Field this[int intIndex]
		{
			get { return _lstFields[intIndex]; }
		}

		/// <summary>Access a specific field by index.</summary>
		IField IFieldCollection.this[int intIndex]
		{
			get { return _lstFields[intIndex]; }
		}

		/// <summary>Access a specific field by name.</summary>
		/// <remarks>Performs a case-insensitive search.</remarks>
		public Field this[string strName]
		{
			get { return _lstFields[IndexOf(strName)]; }
		}

		// Methods ----------------------------------------------------------------------

		/// <summary>Find a field by name.</summary>
		/// <remarks>
		///		<para>Returns null if no column can be found by name, rather than throwing an exception.</para>
		///		<para>Performs a case-insensitive search.</para>
		/// </remarks>
		public Field Find(string strName)
		{
			int intIndex = IndexOf(strName);
			if (intIndex != -1)
				return _lstFields[intIndex];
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
			return _lstFields.IndexOf(fdFind);
		}

		/// <summary>Find the index of a field by name.</summary>
		/// <remarks>
		///		<para>Returns -1 if the field could not be found</para>
		///		<para>Performs a case-insensitive search.</para>
		/// </remarks>
		public int IndexOf(string strName)
		{
            // Returns the first match, so when names are duplicated the later field is unreachable
            // by name.
            for (int intIndex = 0; intIndex < _lstFields.Count; intIndex++)
                if (string.Compare(strName, _lstFields[intIndex].Name, StringComparison.OrdinalIgnoreCase) == 0)
                    return intIndex;
            return -1;
        }

        /// <summary>
		/// Check whether a collection is either null or has no items.
		/// </summary>
		public static bool IsNullOrEmpty(FieldCollection fcCheck)
        {
            if (fcCheck == null)
                return true;
            if (fcCheck.Count == 0)
                return true;
            return false;
        }

        // Enumeration ------------------------------------------------------------------

        /// <summary>Returns an <see cref="IEnumerator"/> that enumerates the <see cref="FieldCollection"/>.</summary>
        IEnumerator IEnumerable.GetEnumerator()
		{
			return _lstFields.GetEnumerator();
		}

		/// <summary>Returns an <see cref="System.Collections.Generic.IEnumerator{T}"/> that enumerates the <see cref="FieldCollection"/>.</summary>
		IEnumerator<Field> IEnumerable<Field>.GetEnumerator()
		{
			return _lstFields.GetEnumerator();
		}
	}
}
