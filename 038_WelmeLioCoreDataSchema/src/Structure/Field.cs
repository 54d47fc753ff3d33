using WelmeLio.Core.Data.Schema.Shared;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Extensions;
using System;

namespace WelmeLio.Core.Data.Schema.Structure
{
    /// <summary>
    /// Data field, typically representing a field in a table.
    /// </summary>
    public class Field : IField, IComparable
	{
		/// <summary>
		/// Set only through SetParent; a field built by the constructor has no parent until the
		/// collection assigns one, and every setter below dereferences it, so changing any property
		/// of an unparented field throws NullReferenceException.
		/// </summary>
		private FieldCollection _fieldCollection; // Parent container
		private int _intOrdinal;    // Position within table
		/// <summary>
		/// The record is shared by reference, so the setters write straight into the FieldRecord
		/// passed in, and any other holder of that record sees the changes.
		/// </summary>
		private readonly FieldRecord _recData; // Data


		/// <summary>
		/// Create a new <see cref="Field"/>.
		/// </summary>
		internal Field(int intOrdinal, FieldRecord recData)
		{
			// The ordinal is stored as given; the owning collection keeps it equal to the list
			// index by calling _SetOrdinals after every insert, remove or move.
			_intOrdinal = intOrdinal;
			_recData = recData;
		}

		/// <summary>
		/// The ordinal position of the field within the containing table.
		/// </summary>
		/// <remarks>
		/// This is zero-based, e.g. the first column has an ordinal 0.
		/// </remarks>
		public int Ordinal
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get { return _intOrdinal; }
			[System.Diagnostics.DebuggerStepThrough()]
			internal set { _intOrdinal = value; }
		}

		/// <summary>The name of the field.</summary>
		public string Name
		{
            get { return _recData.Name; }
			set
			{
				// Setting the same value again raises no event and skips the name check, so
				// assigning a field its own name never reports itself as a duplicate.
				if (!object.Equals(_recData.Name, value))
				{
					// The check runs before the assignment, so a conflicting name leaves the
					// record unchanged. The comparison ignores case, which means renaming "Id" to
					// "ID" throws, because the field finds itself.
					_fieldCollection._CheckName(value);     // Throws if conflict
					_recData.Name = value;
					// Every setter reports through the collection only after the record holds the
					// new value, so handlers read the updated state.
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>The common data type of the field.</summary>
		public FieldType FieldType
		{
			get { return _recData.FieldType; }
			set
			{
				if (!object.Equals(_recData.FieldType, value))
				{
					_recData.FieldType = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>The .NET Framework type of the field.</summary>
		public Type DataType
		{
			get
			{
				Type typColumn;

                // FieldTypeToType returns null for a field type it does not map, and that null is
                // turned into the exception below.
                typColumn = _recData.FieldType.FieldTypeToType();
				if (typColumn != null)
					return typColumn;

				throw new ArgumentOutOfRangeException("No type for field type '" + _recData.FieldType.ToString() + "'.");
			}
		}

		/// <summary>The (maximum) size of the field in the schema's storage format.</summary>
		public int? Size
		{
			get { return _recData.Size; }
			set
			{
				if (!object.Equals(_recData.Size, value))
				{
					_recData.Size = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>The maximum number of digits used to represent the field, or <b>null</b>.</summary>
		/// <remarks>
		/// <para>This property only applies to the value types <see cref="FieldType.Decimal"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.</para>
		/// </remarks>
		public int? NumericPrecision
		{
			get { return _recData.NumericPrecision; }
			set
			{
				if (!object.Equals(_recData.NumericPrecision, value))
				{
					_recData.NumericPrecision = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>The total number of digits to the right of the decimal point, or <b>null</b>.</summary>
		/// <remarks>
		/// <para>If this property is not assigned the value <b>null</b>, then <see cref="NumericPrecision"/> must not be null.</para>
		/// <para>This property only applies to the value types <see cref="FieldType.Decimal"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.</para>
		/// </remarks>
		public int? NumericScale
		{
			get { return _recData.NumericScale; }
			set
			{
				if (!object.Equals(_recData.NumericScale, value))
				{
					_recData.NumericScale = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>Whether the schema's storage format automatically assigns a value when records are inserted.</summary>
		/// <remarks>
		/// This property only applies to the value type <see cref="FieldType.Int32"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.
		/// </remarks>
		public bool Identity
		{
			get { return _recData.Identity; }
			set
			{
				if (!object.Equals(_recData.Identity, value))
				{
					_recData.Identity = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>The starting value if <see cref="Identity"/> is true, or <b>null</b>.</summary>
		/// <remarks>
		/// This property only applies to the value type <see cref="FieldType.Int32"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.
		/// </remarks>
		public int? IdentitySeed
		{
			get { return _recData.IdentitySeed; }
			set
			{
				if (!object.Equals(_recData.IdentitySeed, value))
				{
					_recData.IdentitySeed = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>The increment value if <see cref="Identity"/> is true, or <b>null</b>.</summary>
		/// <remarks>
		/// This property only applies to the value type <see cref="FieldType.Int32"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.
		/// </remarks>
		public int? IdentityStep
		{
			get { return _recData.IdentityStep; }
			set
			{
				if (!object.Equals(_recData.IdentityStep, value))
				{
					_recData.IdentityStep = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>Whether the field can contain empty values.</summary>
		public bool AllowNull
		{
			get { return _recData.AllowNull; }
			set
			{
				if (!object.Equals(_recData.AllowNull, value))
				{
					_recData.AllowNull = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>Whether the field is read-only.</summary>
		public bool ReadOnly
		{
			get { return _recData.ReadOnly; }
			set
			{
				if (!object.Equals(_recData.ReadOnly, value))
				{
					_recData.ReadOnly = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>Whether the field has unique values.</summary>
		public bool Unique
		{
			get { return _recData.Unique; }
			set
			{
				if (!object.Equals(_recData.Unique, value))
				{
					_recData.Unique = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>Whether the field is one of the primary keys of a table.</summary>
		public bool Key
		{
			get { return _recData.Key; }
			set
			{
				if (!object.Equals(_recData.Key, value))
				{
					_recData.Key = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>
		/// Whether the field is automatically assigned a value, such as an auto-number,
		/// or the field has a trigger or constraint that computes its value.
		/// </summary>
		/// <remarks>
		/// This property only applies when writing field-specifications and not when reading document specifications.
		/// </remarks>
		public bool Auto
		{
			get { return _recData.Auto; }
			set
			{
				if (!object.Equals(_recData.Auto, value))
				{
					_recData.Auto = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>The default value to insert, if no value is supplied.</summary>
		public object DefaultValue
		{
			get { return _recData.DefaultValue; }
			set
			{
				if (!object.Equals(_recData.DefaultValue, value))
				{
					_recData.DefaultValue = value;
					_fieldCollection.FieldChanged(this);
				}
			}
		}

		/// <summary>Whether the schema's storage format will automatically assign a value when creating records - <see cref="Auto"/>, or <see cref="Identity"/>.</summary>
		public bool IsAuto
		{
			// Non-short-circuit OR on two bools; the result is the same as ||.
			get { return _recData.Auto | _recData.Identity; }
		}

		/// <summary>Whether the field is used in queries when the table is being used for data access (<see cref="Key"/> or <see cref="Identity"/>).</summary>
		public bool IsIdentifier
		{
			get { return _recData.Key | _recData.Identity; }
		}

        /// <summary>Compare to another <see cref="Field"/> object by name.</summary>
        /// <remarks>This sorts in alphabetical order by name.</remarks>
        public int CompareTo(object obj)
		{
			// Throws InvalidCastException if obj is not an IField, and NullReferenceException if
			// obj is null, rather than ordering null first.
			IField fldRight = (IField)obj;

			// Ordinal, case-insensitive comparison, the same rule the collections use for
			// uniqueness, so names that sort as equal are also treated as duplicates.
			return string.Compare(this.Name, fldRight.Name, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Move the <see cref="Field"/> up one position in the ordinal
		/// position in the <see cref="FieldCollection"/>.
		/// </summary>
		/// <returns>True if successful (not already first).</returns>
		public bool MoveUp()
		{
			return this._fieldCollection._RowMoveUp(this);
		}

		/// <summary>
		/// Move the <see cref="Field"/> down one position in the ordinal
		/// position in the <see cref="FieldCollection"/>.
		/// </summary>
		/// <returns>True if successful (not already last).</returns>
		public bool MoveDown()
		{
			return this._fieldCollection._RowMoveDown(this);
		}

		/// <summary>
		/// Delete the <see cref="Field"/> from the containing <see cref="Table"/>.
		/// </summary>
		public void Delete()
		{
			// Remove clears the parent, so after Delete any setter, MoveUp or MoveDown on this
			// field throws.
			_fieldCollection.Remove(this);
		}

		// Assign a parent collection
		internal void SetParent(FieldCollection efcParent)
		{
			_fieldCollection = efcParent;
		}
	}
}
