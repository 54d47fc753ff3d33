using WelmeLio.Core.Data.Schema.Extensions;
using System;

namespace WelmeLio.Core.Data.Schema.Shared
{
	/// <summary>
	/// Record structure of a field to be used for creating a <see cref="FieldCollection"/>.
	/// </summary>
	public class FieldRecord
	{
		/// <summary>
		/// The name of the field.
		/// </summary>
		public string Name;

		/// <summary>
		/// The common data type of the field.
		/// </summary>
		public FieldType FieldType;

		/// <summary>
		/// The name of the data type used to store the value in the underlying database.
		/// </summary>
		public string TypeName;

		/// <summary>
		/// The (maximum) size of the field in the schema's storage format.
		/// </summary>
		public int? Size;

		/// <summary>
		/// The maximum number of digits used to represent the field.
		/// </summary>
		/// <remarks>
		/// <para>Only applies to <see cref="FieldType.Decimal"/>.</para>
		/// </remarks>
		public int? NumericPrecision;

		/// <summary>
		/// The total number of digits to the right of the decimal point.
		/// </summary>
		/// <remarks>
		/// <para>If this property is not assigned the value <b>null</b>, then <see cref="NumericPrecision"/> must not be null.</para>
		/// <para>Only applies to <see cref="FieldType.Decimal"/>.</para>
		/// </remarks>
		public int? NumericScale;

		/// <summary>
		/// Whether the schema's storage format automatically assigns a value when records are inserted.
		/// </summary>
		/// <remarks>
		/// <para>Only applies to <see cref="FieldType.Int32"/> or <see cref="FieldType.Int64"/>.</para>
		/// </remarks>
		public bool Identity;

		/// <summary>
		/// The starting value if <see cref="Identity"/> is true.
		/// </summary>
		/// <remarks>
		/// <para>Only applies to <see cref="FieldType.Int32"/> or <see cref="FieldType.Int64"/>.</para>
		/// </remarks>
		public int? IdentitySeed;

		/// <summary>
		/// The increment value if <see cref="Identity"/> is true.
		/// </summary>
		/// <remarks>
		/// <para>Only applies to <see cref="FieldType.Int32"/> or <see cref="FieldType.Int64"/>.</para>
		/// </remarks>
		public int? IdentityStep;

		/// <summary>
		/// Whether the field can contain empty values.
		/// </summary>
		public bool AllowNull;

		/// <summary>
		/// Whether the field is read-only.
		/// </summary>
		public bool ReadOnly;

		/// <summary>
		/// Whether the field has unique values.
		/// </summary>
		public bool Unique;

		/// <summary>
		/// Whether the field is one of the primary keys of a table.
		/// </summary>
		public bool Key;

		/// <summary>
		/// Whether the field is automatically assigned a value, such as an auto-number,
		/// or the field has a trigger or constraint that computes its value.
		/// </summary>
		public bool Auto;

		/// <summary>
		/// The default value to insert, if no value is supplied.
		/// </summary>
		public object DefaultValue;

		/// <summary>
		/// Create a new <see cref="FieldRecord"/> with settings based on specific values.
		/// </summary>
		/// <param name="strName">Nmae of the field, e.g. "FirstName"</param>
		/// <param name="typData">Mapped .NET type, e.g. string</param>
		public FieldRecord(string strName, Type typData)
			: this(strName, typData.TypeToFieldType(), null, true, false, false, false)
		{
		}

		/// <summary>
		/// Create a new <see cref="FieldRecord"/> with settings based on specific values.
		/// </summary>
		/// <param name="strName">Nmae of the field, e.g. "LeaveDate"</param>
		/// <param name="FieldType">Common type for the field, e.g. <see cref="FieldType.Date"/></param>
		public FieldRecord(string strName, FieldType FieldType)
			: this(strName, FieldType, null, true, false, false, false)
		{
		}

		/// <summary>
		/// Create a new <see cref="FieldRecord"/> with settings based on specific values.
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="FieldType">Common type for the field, e.g. <see cref="FieldType.VarChar"/></param>
		/// <param name="intSize">Size of the field, e.g. 64 for a maximum string length of 64 characters.</param>
		public FieldRecord(string strName, FieldType FieldType, int? intSize)
			: this(strName, FieldType, intSize, true, false, false, false)
		{
		}

		/// <summary>
		/// Create a new <see cref="FieldRecord"/> with settings based on specific values.
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="FieldType">Common type for the field, e.g. <see cref="FieldType.VarChar"/></param>
		/// <param name="intSize">Size of the field, e.g. 64 for a maximum string length of 64 characters.</param>
		/// <param name="bAllowNull">Whether the field can be left empty.</param>
		public FieldRecord(string strName, FieldType FieldType, int? intSize, bool bAllowNull)
			: this(strName, FieldType, intSize, bAllowNull, false, false, false)
		{
		}

		/// <summary>
		/// Create a new <see cref="FieldRecord"/> with settings based on specific values.
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="FieldType">Common type for the field, e.g. <see cref="FieldType.VarChar"/></param>
		/// <param name="intSize">Size of the field, e.g. 64 for a maximum string length of 64 characters.</param>
		/// <param name="bAllowNull">Whether the field can be left empty.</param>
		/// <param name="bKey">Whether the value of this field is unique, and used as a primary key.</param>
		public FieldRecord(string strName, FieldType FieldType, int? intSize, bool bAllowNull, bool bKey)
			: this(strName, FieldType, intSize, bAllowNull, false, bKey, false)
		{
		}

		/// <summary>
		/// Create a new <see cref="FieldRecord"/> with settings based on specific values.
		/// </summary>
		/// <param name="strName">Nmae of the field, e.g. "FirstName"</param>
		/// <param name="FieldType">Common type for the field, e.g. <see cref="FieldType.VarChar"/></param>
		/// <param name="bAllowNull">Whether the field can be left empty.</param>
		public FieldRecord(string strName, FieldType FieldType, bool bAllowNull)
			: this(strName, FieldType, null, bAllowNull, false, false, false)
		{
		}

		/// <summary>
		/// Create a new <see cref="FieldRecord"/> with settings based on specific values.
		/// </summary>
		/// <param name="strName">Nmae of the field, e.g. "PersonID"</param>
		/// <param name="FieldType">Common type for the field, e.g. <see cref="FieldType.Int32"/></param>
		/// <param name="bKey">Whether the value of this field is unique, and used as a primary key.</param>
		/// <param name="bIdentity">Whether the database will automatically assign a value when rows are created.</param>
		public FieldRecord(string strName, FieldType FieldType, bool bKey, bool bIdentity)
			: this(strName, FieldType, null, false, false, bKey, bIdentity)
		{
		}

		/// <summary>
		/// Create a new <see cref="FieldRecord"/> with settings based on specific values.
		/// </summary>
		/// <param name="strName">Name of the field, e.g. "FirstName"</param>
		/// <param name="ftFieldType">Common type for the field, e.g. <see cref="FieldType.VarChar"/></param>
		/// <param name="intSize">Size of the field, e.g. 64 for a maximum string length of 64 characters.</param>
		/// <param name="bAllowNull">Whether the field can be left empty.</param>
		/// <param name="bAuto">
		/// Whether the field is automatically assigned a value, such as an auto-number,
		/// or the field has a trigger or constraint that computes its value.
		/// </param>
		/// <param name="bKey">Whether the value of this field is unique, and used as a primary key.</param>
		/// <param name="bIdentity">Whether the storage format will automatically assign a value when records are inserted.</param>
		public FieldRecord(string strName, FieldType ftFieldType, int? intSize, bool bAllowNull, bool bAuto, bool bKey, bool bIdentity)
		{
			// Precision, scale, seed, step, Unique, ReadOnly and DefaultValue always start null or
			// false; only these constructor arguments vary.
			Name = strName;
			FieldType = ftFieldType;
			Size = intSize;
			NumericPrecision = null;
			NumericScale = null;
			// Every shorter overload passes false for Auto, and all except the bKey and bIdentity
			// overload pass false for Identity.
			Identity = bIdentity;
			IdentitySeed = null;
			IdentityStep = null;
			// Every overload except the bKey and bIdentity one defaults AllowNull to true; that
			// one forces it to false, which fits a key or identity column.
			AllowNull = bAllowNull;
			Key = bKey;
			Auto = bAuto;
			DefaultValue = null;
		}
	}

}
