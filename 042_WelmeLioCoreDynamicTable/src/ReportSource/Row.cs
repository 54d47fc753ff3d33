#region Using Directives

using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using System;
using System.IO;

#endregion Using Directives

namespace WelmeLio.Core.DynamicTable.ReportSource
{
   /// <summary>
   /// Defines a row in a report table.
   /// </summary>
   [Serializable]
   public class Row : IIdenifiable<ulong>
   {
      /// <summary>
      /// This counter is shared by all rows in the process and is not saved, so IDs restart on each
      /// run unless they are remapped on load.
      /// </summary>
      private static ulong s_lngRowID;

      [NonSerialized]
      private ICellStore _tblOwner;
      private readonly ulong _lngID;

      /// <summary>
      /// Construct a table row.
      /// </summary>
      internal Row( ICellStore tblOwner ) {
         _tblOwner = tblOwner;
         _lngID = NextID();
      }

      /// <summary>
      /// Construct a table row.
      /// </summary>
      internal Row( ICellStore tblOwner, Row rowCopy ) {
         _tblOwner = tblOwner;
         // A copied row keeps the source row's ID, so the copy and the original share an identity
         // across tables.
         _lngID = rowCopy._lngID;
      }

      /// <summary>
      /// Construct a table row from a file.
      /// </summary>
      internal Row( ICellStore tblOwner, BinaryReader binaryReader, IIDMap idMap ) {
         _tblOwner = tblOwner;
         // IDs read from a file go through the map so they do not clash with rows already loaded.
         _lngID = idMap.MapRowID( binaryReader.ReadUInt64() );
      }

      /// <summary>
      /// Write the binary file
      /// </summary>
      /// <param name="binaryWriter">Writer that receives the data.</param>
      public void WriteBinary( BinaryWriter binaryWriter ) {
          binaryWriter.Write( _lngID );
      }

      
      /// <summary>
      /// Gets the identifier of the object.
      /// </summary>
      public ulong ID
      {
         get { return _lngID; }
      }

      /// <summary>
      /// Gets or sets the data in a table cell.
      /// </summary>
      /// <param name="column">Column in the row.</param>
      /// <returns>Reference to the cell.</returns>
      public object this[ Column column ] { get { return _tblOwner.Cells[column, this]; } set { _tblOwner.Cells[column, this] = value; } }

      /// <summary>
      /// Gets or sets the data in a table cell.
      /// </summary>
      /// <param name="strColumn">Name of a column in the table.</param>
      /// <returns>Reference to the cell.</returns>
      public object this[ string strColumn ] { get { return _tblOwner.Cells[_tblOwner.Columns[strColumn], this]; } set { _tblOwner.Cells[_tblOwner.Columns[strColumn], this] = value; } }

      /// <summary>
      /// Determines if the cell is null.
      /// </summary>
      /// <param name="column">Column in the row.</param>
      /// <returns>True if the cell is empty, otherwise False.</returns>
      public bool IsNull( Column column ) {
         return _tblOwner.Cells[column, this] == null;
      }

      /// <summary>
      /// Retrieves the row data to an array.
      /// </summary>
      /// <param name="aobjBuffer">Variable length array to hold data.</param>
      /// <returns>Duplicate rerference to `aobjBuffer'.</returns>
      /// <remarks>
      /// If the column count is larger that the array size, the array is filled to the length of the array.<br/>
      /// </remarks>
      public object[] GetValues( object[] aobjBuffer ) {
         int nIndex = 0;
         foreach ( Column column in _tblOwner.Columns ) {
            // Extra columns beyond the buffer length are skipped, and buffer slots beyond the
            // column count are left unchanged.
            if ( nIndex < aobjBuffer.Length )
               aobjBuffer[nIndex++] = _tblOwner.Cells[column, this];
         }
         return aobjBuffer;
      }

      /// <summary>
      /// Sets the row data from an array.
      /// </summary>
      /// <param name="aobjSource">Array of strings to fill the row.</param>
      /// <returns>The number of elements copied.</returns>
      /// <remarks>
      /// <para> If the array Length is smaller than the column Count, only set the requested number of cells.<br/>
      /// If the array Length is larger than the column Count, skip those columns in the array.</para>
      /// </remarks>
      public int SetValues( object[] aobjSource ) {
         int nSetCount = 0;
         object objSource, objCast;
         int nArrayIndex = 0;
         foreach ( Column column in _tblOwner.Columns ) {
            if ( nArrayIndex < aobjSource.Length ) {
               objSource = aobjSource[nArrayIndex];
               // Conversion uses the column at the array index, which matches the enumerated
               // column only because both walk the columns in order.
               if ( _tblOwner.Columns[nArrayIndex].TryConvertType( objSource, out objCast ) ) {
                  _tblOwner.Cells[column, this] = objCast;
                  nSetCount++;
               }
               else
                  _tblOwner.Cells[column, this] = objSource.ToString( );
            }
            nArrayIndex++;
         }

         return nSetCount;
      }

      /// <summary>
      /// Returns true if there are no strings with a length greater than zero.
      /// </summary>
      /// <returns>True is values are blank or empty, otherwise False.</returns>
      public bool IsEmpty( ) {
         object cell;
         string cellString;
         foreach ( Column column in _tblOwner.Columns ) {
            cell = _tblOwner.Cells[column, this];
            if ( cell != null ) {
               // Only an empty string counts as empty; whitespace strings and any non-string
               // value, such as 0, make the row non-empty.
               cellString = cell as String;
               // Is this a string
               if ( cellString != null ) {
                  // Is it a blank string
                  if ( cellString.Length > 0 )
                     return false;
               }
               else
                  // non-string
                  return false;
            }
         }
         return true;
      }

      /// <summary>
      /// Setting the same owner again does nothing, and clearing to null is always allowed. Moving
      /// a row directly from one table to another throws.
      /// </summary>
      internal ICellStore _Owner { get { return _tblOwner; } set { if (_tblOwner != value) { if (value != null && _tblOwner != null) throw new ApplicationException("Row already in a table."); _tblOwner = value; } } }

      internal static ulong NextID()
      {
          // The lock makes the read and increment a single step, so two threads cannot get the
          // same ID. IDs start at 0.
          lock (typeof(Row))
          {
              ulong ret = s_lngRowID;
              s_lngRowID++;
              return ret;
          }
      }
   }
}
