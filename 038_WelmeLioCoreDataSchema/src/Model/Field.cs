using WelmeLio.Core.Data.Schema.Shared;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Extensions;
using System;

namespace WelmeLio.Core.Data.Schema.Model
{
	/// <summary>
	/// Data field, typically representing a field in a table.
	/// </summary>
	public class Field : IField, IComparable
	{
		/// <summary>
		/// Readonly: in this model, ordinals are fixed when the field is built and never change.
		/// </summary>
		private readonly int _intOrdinal;    // Position within table
		/// <summary>
		/// The record is held by reference, so changes made directly to the FieldRecord still show
		/// through these getters.
		/// </summary>
		private readonly FieldRecord _recData; // Data

		/// <summary>
		/// Create a new <see cref="Field"/>.
		/// </summary>
		public Field(int intOrdinal, FieldRecord recData)
		{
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
		}

		/// <summary>The name of the field.</summary>
		public string Name
		{
			get { return _recData.Name; }
		}

		/// <summary>The common data type of the field.</summary>
		public FieldType FieldType
		{
			get { return _recData.FieldType; }
		}

		/// <summary> The .NET Framework type of the field.</summary>
		public Type DataType
		{
			get
			{
				// FieldTypeToType returns null for an unmapped field type; the exception below
				// reports that type.
				Type typColumn = _recData.FieldType.FieldTypeToType();
				if (typColumn != null)
					return typColumn;

				throw new ArgumentOutOfRangeException("No type for field type '" + _recData.FieldType.ToString() + "'.");
			}
		}

		/// <summary>The (maximum) size of the field in the schema's storage format.</summary>
		public int? Size
		{
			get { return _recData.Size; }
		}

		/// <summary>The maximum number of digits used to represent the field, or <b>null</b>.</summary>
		/// <remarks>
		/// <para>This property only applies to the value types <see cref="FieldType.Decimal"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.</para>
		/// </remarks>
		public int? NumericPrecision
		{
			get { return _recData.NumericPrecision; }
		}

		/// <summary>The total number of digits to the right of the decimal point, or <b>null</b>.</summary>
		/// <remarks>
		/// <para>If this property is not assigned the value <b>null</b>, then <see cref="NumericPrecision"/> must not be null.</para>
		/// <para>This property only applies to the value types <see cref="FieldType.Decimal"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.</para>
		/// </remarks>
		public int? NumericScale
		{
			get { return _recData.NumericScale; }
		}

		/// <summary>Whether the schema's storage format automatically assigns a value when records are inserted.</summary>
		/// <remarks>
		/// This property only applies to the value type <see cref="FieldType.Int32"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.
		/// </remarks>
		public bool Identity
		{
			get { return _recData.Identity; }
		}

		/// <summary>The starting value if <see cref="Identity"/> is true, or <b>null</b>.</summary>
		/// <remarks>
		/// This property only applies to the value type <see cref="FieldType.Int32"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.
		/// </remarks>
		public int? IdentitySeed
		{
			get { return _recData.IdentitySeed; }
		}

		/// <summary>The increment value if <see cref="Identity"/> is true, or <b>null</b>.</summary>
		/// <remarks>
		/// This property only applies to the value type <see cref="FieldType.Int32"/>, and has no effect on other field types. This property only applies when writing field-specifications and not when reading document specifications.
		/// </remarks>
		public int? IdentityStep
		{
			get { return _recData.IdentityStep; }
		}

		/// <summary>Whether the field can contain empty values.</summary>
		public bool AllowNull
		{
			get { return _recData.AllowNull; }
		}

		/// <summary>Whether the field is read-only.</summary>
		public bool ReadOnly
		{
			get { return _recData.ReadOnly; }
		}

		/// <summary>Whether the field has unique values.</summary>
		public bool Unique
		{
			get { return _recData.Unique; }
		}

		/// <summary>Whether the field is one of the primary keys of a table.</summary>
		public bool Key
		{
			get { return _recData.Key; }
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
		}

		/// <summary>The default value to insert, if no value is supplied.</summary>
		public object DefaultValue
		{
			get { return _recData.DefaultValue; }
		}

		/// <summary>Whether the schema's storage format will automatically assign a value when creating records - <see cref="Auto"/>, or <see cref="Identity"/>.</summary>
		public bool IsAuto
		{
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
			// Throws for null or any non-IField, as the Structure Field does; both field types
			// compare by IField name.
			IField fldRight = (IField)obj;

			return string.Compare(this.Name, fldRight.Name, StringComparison.OrdinalIgnoreCase);
		}
	}
}
