/*
 * Describes one table column (its name, storage type, size, scale, empty and key flags and
 * position) and gives it a numeric ID from a shared counter guarded by a lock. The ID, not the
 * name, drives hash codes and column-to-column comparison, while comparing against a string
 * matches the name ignoring case. A column writes itself to a stream in a fixed field order that
 * the BinaryReader constructor reads back, and reading pushes the shared counter past the loaded
 * ID. A store attaches a column through the internal owner property, which refuses a second store
 * and resets the position on detach; the column's values are read back through that store.
 */
using System;
using System.IO;

using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.IO.Helper;
using WelmeLio.Core.TextTable.Storage.DataStore.Constants;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface.Internal;
using WelmeLio.Core.TextTable.Storage.DataStore.Shared;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Storage
{
   public class DataColumn : IDataColumn, IDatum, IIdenifiable<UInt32>, IComparable, ICloneable
   {
      /// <summary>
      /// Store the column belongs to; null while the column is unattached, and changed only through
      /// _Owner.
      /// </summary>
      private IDataStoreInt _dataStore;
      private string _strName = string.Empty;
      private bool _allowEmpty = true;
      private StorageType _dataType = StorageType.Text;
      /// <summary>
      /// Null means no size limit; TryParseValue treats a null size on a Text column as unlimited.
      /// </summary>
      private int? _dataSize = null;
      private int? _dataScale = null;
      private bool _keyColumn = false;
      /// <summary>
      /// Stays -1 while the column is in no store; _Owner puts it back to -1 when the column is
      /// detached.
      /// </summary>
      private int _nOrdinal = -1;
      /// <summary>
      /// Runtime type the column's values are expected to have; recomputed from the column whenever
      /// the storage type or size changes.
      /// </summary>
      private Type _typeSystem =typeof(string);
      private readonly UInt32 _uintID;

      /// <summary>
      /// Shared counter for every instance, so IDs are unique only within one process run; IDs read
      /// from a stream move it past themselves.
      /// </summary>
      private static UInt32 s_uintColumnID = 0;

      public DataColumn()
      {
         _uintID = NextID();
      }

      /// <summary>
      /// Copies every setting except the owning store, so a copy starts unattached but keeps the
      /// old ordinal; newID decides whether it gets a fresh ID or shares the source's, and a shared
      /// ID makes it compare equal to the source.
      /// </summary>
      private DataColumn(DataColumn colCopy, bool newID)
      {
         if( newID)
            _uintID = NextID();
         else
            _uintID = colCopy._uintID;

         _strName = colCopy._strName;
         _dataType = colCopy._dataType;
         _dataSize = colCopy._dataSize;
         _dataScale = colCopy._dataScale;
         _allowEmpty = colCopy._allowEmpty;
         _keyColumn = colCopy._keyColumn;
         _nOrdinal = colCopy._nOrdinal;
         // Runs after the fields above are copied, because it is handed this column and so reads
         // the copied type and size.
         _typeSystem = DatumHelper.ColumnTypeToSystemType(this);
      }

      public DataColumn(BinaryReader binaryReader)
      {
         _uintID = binaryReader.ReadUInt32();
         // Moves the shared counter past the loaded ID so later new columns do not reuse it:
         // loading ID 7 while the counter is 3 sets the counter to 8, while loading ID 2 leaves it
         // at 3.
         lock (typeof(DataColumn))
         {
            if (s_uintColumnID <= _uintID)
               s_uintColumnID = _uintID + 1;
         }

         // Fields are read in the same order WriteBinary writes them, so a change on one side
         // needs the same change on the other.
         _strName = binaryReader.ReadString();
         _dataType = (StorageType)binaryReader.ReadInt32();
         _dataSize = binaryReader.ReadNullableInt();
         _dataScale = binaryReader.ReadNullableInt();
         _allowEmpty = binaryReader.ReadBoolean();
         _keyColumn = binaryReader.ReadBoolean();
         _nOrdinal = binaryReader.ReadInt32();

         _typeSystem = DatumHelper.ColumnTypeToSystemType(this);
      }

      public void WriteBinary(BinaryWriter binaryWriter)
      {
         binaryWriter.Write(_uintID);
         binaryWriter.Write(_strName);
         binaryWriter.Write((Int32)_dataType);
         binaryWriter.Write(_dataSize);
         binaryWriter.Write(_dataScale);
         binaryWriter.Write(_allowEmpty);
         binaryWriter.Write(_keyColumn);
         binaryWriter.Write(_nOrdinal);
      }

      public UInt32 ID
      {
         get { return _uintID; }
      }

      public string Name
      {
         get { return _strName; }
         set
         {
            // The cleaned name is what gets stored and compared, so reading Name back can differ
            // from the text that was assigned.
            value = ColumnHelper.CleanName(value);

            if( String.Compare(value, _strName, StringComparison.Ordinal) != 0)
               _strName = value;
         }
      }

      public StorageType DataType
      {
         get { return _dataType; }
         set
         {
            // A new storage type drops size and scale, since they belong to the old type;
            // assigning the same type keeps them.
            if (!Equals(value, _dataType))
            {
               _dataType = value;
               _dataSize = null;
               _dataScale = null;
               _typeSystem = DatumHelper.ColumnTypeToSystemType(this);
            }
         }
      }
      public int? DataSize
      {
         get { return _dataSize; }
         set
         {
            if (!Equals(value, _dataSize))
            {
               _dataSize = value;
               _typeSystem = DatumHelper.ColumnTypeToSystemType(this);
            }
         }
      }
      public int? DataScale
      {
         get { return _dataScale; }
         // Unlike DataType and DataSize, changing the scale leaves SystemType as it is.
         set { _dataScale = value; }
      }

      public bool AllowEmpty
      {
         get { return _allowEmpty; }
         set { _allowEmpty = value; }
      }

      public bool Key
      {
         get { return _keyColumn; }
         set { _keyColumn = value; }
      }

      public int Ordinal
      {
         get { return _nOrdinal; }
         internal set { _nOrdinal = value; }
      }

      public Type SystemType
      {
         get { return _typeSystem; }
      }

      private static UInt32 NextID()
      {
         // Locks on the type object, the same lock the stream constructor takes when it moves the
         // counter, so an increment and that move do not interleave.
         lock (typeof(DataColumn))
         {
            return s_uintColumnID++;
         }
      }

      internal IDataStoreInt _Owner
      {
         get
         {
            return _dataStore;
         }

         set
         {
            // Attaching a store to a column that already has one throws; detaching with null and
            // assigning the same store again are allowed.
            if (!Equals(value, _dataStore))
            {
               if (value != null && _dataStore != null)
                  throw new ArgumentException("Column already in a collection.");

               _dataStore = value;

               if (_dataStore == null)
                  _nOrdinal = -1;
            }
         }
      }
      /// <summary>
      /// Copy with a fresh ID, so it is a distinct column that is not equal to the source.
      /// </summary>
      internal DataColumn CreateNewCopy()
      {
         return new DataColumn(this, true);
      }

      /// <summary>
      /// Copy with the same ID, so it compares equal to the source and hashes like it; Clone
      /// returns the same kind of copy.
      /// </summary>
      internal DataColumn CreateShadowCopy()
      {
         return new DataColumn(this, false);
      }

      /// <summary>
      /// Needs an owning store; collects this column's cell from each row in row order, so the
      /// result has one entry per row and is empty for a store with no rows.
      /// </summary>
      public object[] GetValues()
      {
         object[] values = new Object[_dataStore.Rows.Count];
         for (int nIdx = 0; nIdx < _dataStore.Rows.Count; ++nIdx)
         {
            values[nIdx] = _dataStore.Cells[this, _dataStore.Rows[nIdx]];
         }

         return values;
      }

      public object Clone()
      {
         return new DataColumn(this, false);
      }

      public override string ToString()
      {
         return Name;
      }
      public override bool Equals(object obj)
      {
         return (CompareTo(obj) == 0);
      }

      public override int GetHashCode()
      {
         return (int)_uintID;
      }
      /// <summary>
      /// Columns compare by ID and strings by name ignoring case, so Equals("price") is true for a
      /// column named Price; any other argument, null included, gives -1 and is therefore never
      /// equal.
      /// </summary>
      public int CompareTo(object obj)
      {
         DataColumn colVal = obj as DataColumn;
         if (colVal != null)
            return (int)(_uintID - colVal._uintID);

         string strName = obj as string;
         if( strName != null)
            return String.Compare(_strName, strName, StringComparison.OrdinalIgnoreCase);

         return -1;
      }
   }
}
