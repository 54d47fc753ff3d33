using System;
using System.Data;
using System.IO;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.Shared.Constants;
using WelmeLio.Core.IO.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Interface.Internal;

namespace WelmeLio.Core.TextTable.Storage.Shared.Storage
{
	/// <summary>
	/// Implements a column for the basic content of a data table.
	/// </summary>
	public class DataColumn :
		IDataColumn,
		IColumnEx,
		IIdenifiable<uint>,
		IDatum,
		IComparable,
		ICloneable
	{
		/// <summary>
		/// The column owner of this column
		/// </summary>
		private IDataColumnCollectionInt _columnsOwner = null;

		/// <summary>
		/// The name of this column
		/// </summary>
		private string _strName = string.Empty;
		/// <summary>
		/// The type of this column
		/// </summary>
		private StorageType _dataType;
		/// <summary>
		/// The size if any of the data for this column
		/// </summary>
		private System.Nullable<int> _dataSize = null;
		/// <summary>
		/// The scale for the data used in this column when a number or date.
		/// </summary>
		private System.Nullable<int> _dataScale = null;
		/// <summary>
		/// True if this column can contain empty values.
		/// </summary>
		private bool _allowEmpty = true;
		/// <summary>
		/// True if this column is a key column.
		/// </summary>
		private bool _keyColumn = false;
		/// <summary>
		/// the unique identifier for this column.
		/// </summary>
		private uint _uintID = 0;
		/// <summary>
		/// The order in which this column appears in the data columns
		/// of the table.
		/// </summary>
		private int _nOrdinal = -1;
		/// <summary>
		/// The system type as used by the data.
		/// </summary>
		private System.Type _typeSystem = typeof(string);

		/// <summary>
		/// Saves the data to a binary stream
		/// </summary>
		/// <param name="binaryWriter">The stream to write to</param>
		public void WriteBinary(BinaryWriter binaryWriter)
		{
			// Field order here must match the BinaryReader constructor exactly; adding or moving a
			// field breaks reading files already written.
			binaryWriter.Write(_uintID);
			binaryWriter.Write(_strName);
			binaryWriter.Write((Int32)_dataType);
			BinaryStorageHelper.Write(binaryWriter, _dataSize);
			BinaryStorageHelper.Write(binaryWriter, _dataScale);
			binaryWriter.Write(_allowEmpty);
			binaryWriter.Write(_keyColumn);
			binaryWriter.Write(_nOrdinal);
		}

		/// <summary>
		/// Creates a new column  for the given columnCollection.
		/// </summary>
		/// <param name="columnsOwner">The collection owning the column.</param>
		public DataColumn( IDataColumnCollection columnsOwner )
		{
			this._columnsOwner = columnsOwner as IDataColumnCollectionInt;
			// Throws if the owner does not implement IDataColumnCollectionInt, because the cast
			// yields null.
			this._uintID = this._columnsOwner.IDFactory.NextColumnID();
		}
		public DataColumn( 
			IDataColumnCollection columnsOwner,
			IColumnEx colCopy, 
			bool        newID)
		{
			this._columnsOwner = columnsOwner as IDataColumnCollectionInt;
			if ( newID )
			{
				this._uintID = this._columnsOwner.IDFactory.NextColumnID();
			}
			else
			{
				this._uintID = colCopy.ID;
			}
			this._strName = colCopy.Name;
			// Only the id and name are copied; type, size, scale, flags and ordinal keep their
			// defaults.
			this._typeSystem = DatumHelper.ColumnTypeToSystemType( this );
		}
		public DataColumn( IDataColumnCollection columnsOwner, BinaryReader binaryReader)
		{
			this._columnsOwner = columnsOwner as IDataColumnCollectionInt;
			this._uintID = binaryReader.ReadUInt32();
			this._strName = binaryReader.ReadString();
			this._dataType = (StorageType)binaryReader.ReadInt32();
			this._dataSize = BinaryStorageHelper.ReadNullableInt(binaryReader);
			this._dataScale = BinaryStorageHelper.ReadNullableInt(binaryReader);
			this._allowEmpty = binaryReader.ReadBoolean();
			this._keyColumn = binaryReader.ReadBoolean();
			this._nOrdinal = binaryReader.ReadInt32();
			this._typeSystem = DatumHelper.ColumnTypeToSystemType( this );
		}
		
		/// <summary>
		/// Clones the given column
		/// </summary>
		/// <param name="colCopy">The column to copy.</param>
		/// <param name="newID">True to leave the id unassigned.</param>
		private DataColumn( 
			DataColumn	colCopy, 
			bool        newID)
		{
			this._columnsOwner = null;
			if ( newID )
			{
				// Id 0 marks a column with no id yet; it gets one from the factory when it is
				// given an owner.
				this._uintID = 0;
			}
			else
			{
				this._uintID = colCopy._uintID;
			}
			this._strName = colCopy._strName;
			this._dataType = colCopy._dataType;
			this._dataSize = colCopy._dataSize;
			this._dataScale = colCopy._dataScale;
			this._allowEmpty = colCopy._allowEmpty;
			this._keyColumn = colCopy._keyColumn;
			this._nOrdinal = colCopy._nOrdinal;
			this._typeSystem = DatumHelper.ColumnTypeToSystemType( this );

		}
		
		/// <summary>
		/// The unique identifier for this column.
		/// </summary>
		public uint ID
		{
			get { return this._uintID; }
		}
		
		/// <summary>
		/// The name of this column.
		/// </summary>
		public string Name
		{
			set
			{
				// Name is cleaned before it is compared and stored, so the getter may not return
				// what was set.
				value = ColumnHelper.CleanName( value, 0 );
				if ( string.Compare( value, this._strName, System.StringComparison.Ordinal ) != 0 )
				this._strName = value;
			}
			get { return this._strName; }
		}

		public StorageType DataType
		{
			set
			{
				if ( ! object.Equals( value, this._dataType ) )
				{
					this._dataType = value;
					// A new type drops size and scale, since they belong to the old type; set
					// DataType before DataSize and DataScale.
					this._dataSize = null;
					this._dataScale = null;
					this._typeSystem = DatumHelper.ColumnTypeToSystemType( this );
				}
			}
			get { return this._dataType; }
		}

		public System.Nullable<int> DataSize
		{
			set
			{
				if ( ! object.Equals( value, this._dataSize ) )
				{
					this._dataSize = value;
					this._typeSystem = DatumHelper.ColumnTypeToSystemType( this );
				}
			}
			get {return this._dataSize;}
		}

		public System.Nullable<int> DataScale
		{
			set { this._dataScale = value; }
			get { return this._dataScale; }
		}

		public bool AllowEmpty
		{
			set { this._allowEmpty = value; }
			get { return this._allowEmpty; }
		}

		public bool Key
		{
			set
			{
				this._keyColumn = value;
			}
			get { return _keyColumn; }
		}

		/// <summary>
		/// The order of this column appereance with respect to all loaded columns.
		/// </summary>
		public int Ordinal
		{
			get { return this._nOrdinal; }
			internal set { this._nOrdinal = value; }
		}

		public System.Type SystemType
		{
			get { return this._typeSystem; }
		}

		/// <summary>
		/// Allows the data container to set the owner of the column.
		/// </summary>
		internal IDataColumnCollectionInt _Owner
		{
			set 
			{ 
				if ( ! object.Equals( value, this._columnsOwner ) )
				{
					// A column can belong to only one collection; detach it by setting null before
					// adding it elsewhere.
					if ( value != null && this._columnsOwner != null )
					{
						throw new System.ArgumentException("Column already in a collection.");
					}
					this._columnsOwner = value;
					if ( this._columnsOwner == null )
					{
						// A detached column has no position, shown by ordinal -1.
						this._nOrdinal = -1;
					}
					else
					{
						// A real id of 0 is replaced here too, as the first id the factory hands
						// out is 0.
						if ( this._uintID == 0 )
						{
							this._uintID = this._columnsOwner.IDFactory.NextColumnID();
						}
					}
				}
			}
			get { return this._columnsOwner; }
		}

		internal DataColumn CreateNewCopy()
		{
			return new DataColumn( this, true );
		}

		internal DataColumn CreateShadowCopy()
		{
			// Keeps the id and has no owner, so it can stand for the same column outside the
			// collection.
			return new DataColumn( this, false );
		}

		/// <summary>
		/// Generates a simple copy of this column.
		/// </summary>
		/// <returns>The copy.</returns>
		public Object Clone()
		{
			return new DataColumn( this, false );
		}

		/// <summary>
		/// returns the name of the column
		/// </summary>
		/// <returns>The column name.</returns>
		public override string ToString()
		{
			return this.Name;
		}

		public override bool Equals(object obj)
		{
			return CompareTo( obj ) == 0;
		}

		public override int GetHashCode()
		{
			// Consistent with Equals against another column, which compares ids only.
			return (int)this._uintID;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			if ( obj is DataColumn )
			{
				DataColumn colCmp = (DataColumn)obj;
				// Unsigned difference cast to int; the sign is wrong when ids are more than
				// int.MaxValue apart.
				return (int)(this._uintID-colCmp._uintID);
			}
			else if ( obj is string )
			{
				string strCmp = (string)obj;
				// A column equals a string of its name ignoring case, while Name itself is changed
				// only on an ordinal difference.
				return string.Compare( this._strName, strCmp, System.StringComparison.OrdinalIgnoreCase );
			}
			else
			{
				// not comparable
				return -1;
			}
		}

		#endregion
	}
}
