#region Using Directives

using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.Measurement.Distance;
using WelmeLio.Core.Measurement.Distance.Interface;
using WelmeLio.Core.Measurement.Distance.Units.Machine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

#endregion Using Directives

namespace WelmeLio.Core.DynamicTable.ReportSource
{
   /// <summary>
   /// Defines a class to handle a collecion of columns.
   /// </summary>
   [Serializable]
   public class ColumnCollection : IColumnCollection, IEnumerable<Column>, IEnumerable
   {
      [NonSerialized]
      private ICellStore _csOwner;
      private readonly List<Column> _lstColumns = new List<Column>();
      private readonly IDIndex32<Column> _riIndex;
      private IDistanceUnit _distanceUnit = new Pixel();
      [NonSerialized]
      private bool _bAllowEdit;
      [NonSerialized]
      private bool _bUniqueNames;
      [NonSerialized]
      private int _intChangeCount;

      #region Construction

      /// <summary>
      /// Construct a collection of columns.
      /// </summary>
      public ColumnCollection( ) {
         // The ID index wraps the same list instance, so every change to the list must be matched
         // by an Add, Remove or Rebuild call on the index.
         _riIndex = new IDIndex32<Column>( _lstColumns );
      }

      /// <summary>
      /// Construct a collection of columns.
      /// </summary>
      public ColumnCollection( int intColumnCount )
         : this( null, intColumnCount ) {
      }

      /// <summary>
      /// Construct a collection of columns.
      /// </summary>
      internal ColumnCollection( ICellStore tblOwner ) {
         _csOwner = tblOwner;
         _riIndex = new IDIndex32<Column>( _lstColumns );
      }

      /// <summary>
      /// Construct a collection of columns.
      /// </summary>
      internal ColumnCollection( ICellStore tblOwner, int intColumnCount ) {
         _riIndex = new IDIndex32<Column>( _lstColumns );
         for ( int nIndex = 0; nIndex < intColumnCount; nIndex++ ) {
            // The format pads to two digits, so column 100 and later get three digits, like
            // "Column 100".
            string strName = string.Format( "Column {0:00}", nIndex + 1 );
            this.Add( strName );
         }
         // The owner is set only after the loop, so while the columns are added the owner is null
         // and CanEdit returns true; assigning it first would make each Add throw
         // ReadOnlyException. Names come out as "Column 01", "Column 02", and so on.
         _csOwner = tblOwner;
      }
      /// <summary>
      /// Construct a collection of columns.
      /// </summary>
      internal ColumnCollection( ICellStore tblOwner, ColumnCollection ccCopy ) {
         _csOwner = tblOwner;
         _riIndex = new IDIndex32<Column>( _lstColumns );
         _distanceUnit = ccCopy._distanceUnit;
         int nIndex = 0;
         Column column;
         foreach ( Column columnCopy in ccCopy ) {
            column = new Column( columnCopy );
            column.Parent = this;
            _lstColumns.Add( column );
            // Columns are appended directly rather than through _Add, so no Added events are
            // raised and no unit conversion is applied; the distance unit is copied first to match
            // the copied widths.
            _riIndex.Add( column, nIndex );
            column.Ordinal = nIndex;
            nIndex++;
         }
      }
      /// <summary>
      /// Construct a collection of columns.
      /// </summary>
      internal ColumnCollection( ICellStore tblOwner, BinaryReader binaryReader, IIDMap idMap ) {
         _csOwner = tblOwner;
         _riIndex = new IDIndex32<Column>( _lstColumns );
         // The binary layout is the unit symbol, then the column count, then each column in order;
         // this must stay in step with WriteBinary.
         _distanceUnit = LengthHelper.CreateUnit( binaryReader.ReadString( ) );
         int nColumnCount = binaryReader.ReadInt32( );
         int nIndex = 0;
         Column column;
         // A zero or negative count leaves the collection empty.
         while ( nColumnCount > 0 ) {
            column = new Column( binaryReader, idMap );
            column.Parent = this;
            _lstColumns.Add( column );
            _riIndex.Add( column, nIndex );
            column.Ordinal = nIndex;
            nIndex++;
            nColumnCount--;
         }
      }
      #endregion Construction
      #region File Methods

      /// <summary>
      /// Serialize the data
      /// </summary>
      public void WriteBinary( BinaryWriter binaryWriter ) {
         // The field order here is the order the BinaryReader constructor reads back.
         binaryWriter.Write( _distanceUnit.Symbol );
         binaryWriter.Write( _lstColumns.Count );
         foreach ( Column column in _lstColumns ) {
            column.WriteBinary( binaryWriter );
         }
      }

      #endregion File Methods
      #region Properties

      /// <summary>
      /// Gets the number of items in the collection.
      /// </summary>
      public int Count { get { return _lstColumns.Count; } }

      /// <summary>
      /// Gets the object that owns the collection.
      /// </summary>
      internal ICellStore Table { get { return _csOwner; } }

      /// <summary>
      /// Gets the column in a given position.
      /// </summary>
      /// <param name="index">Index of the item in the collection.</param>
      /// <returns>The Requested item.</returns>
      public Column this[ int index ] { get { return _lstColumns[index]; } }

      /// <summary>
      /// Gets the column with the given name.
      /// </summary>
      /// <param name="strName">The name to search for, it is case insensitive.</param>
      /// <returns>The Requested item.</returns>
      public Column this[ string strName ] {
         get {
            int nIndex = _FindByName( strName );
            if ( nIndex != -1 )
               return _lstColumns[nIndex];
            return null;
         }
      }

      /// <summary>
      /// Gets or Changes the unit of measurement for the column.
      /// </summary>
      /// <remarks>This changes all of the column widths.</remarks>
      public IDistanceUnit MeasureUnits
      {
         get { return _distanceUnit; }
         set {
            // Widths are converted before the unit field changes, so each column converts from the
            // current unit to the new one. A null value or an equal unit leaves everything as it
            // is.
            if ( ( !object.Equals( _distanceUnit, value ) ) && ( value != null ) ) {
               foreach ( Column column in _lstColumns )
                  column.ChangeUnits( value );
               _distanceUnit = value;
            }
         }
      }

      /// <summary>
      /// Gets or Sets the value indication it there have been any structural changes to the collection.
      /// </summary>
      internal int ChangeCount { get { return _intChangeCount; } set { _intChangeCount = value; } }
      #endregion Properties
      #region Methods

      /// <summary>
      /// Mark the Edit process.
      /// </summary>
      public void BeginEdit( ) {
         if ( !_bAllowEdit ) {
            _bAllowEdit = true;
            OnEditStarted( );
         }
         else {
            LogMessageBuilder msg = new LogMessageBuilder( "Column Collection", AdditionalInfo.CallStack, MessageType.Error );
            msg.Write( "Begin Edit called when already editing." );
            AppLog.Output.Write( msg );
            // BeginEdit and EndEdit do not nest; a second BeginEdit throws instead of counting
            // depth.
            throw new ArgumentException( "Columns are already being edited." );
         }
      }

      /// <summary>
      /// Ends the edit.
      /// </summary>
      public void EndEdit( ) {
         if ( _bAllowEdit ) {
            _bAllowEdit = false;
            OnEditCompleted( );
         }
         else {
            LogMessageBuilder msg = new LogMessageBuilder( "Column Collection", AdditionalInfo.CallStack, MessageType.Error );
            msg.Write( "End Edit called when not editing." );
            AppLog.Output.Write( msg );
            throw new ArgumentException( "Columns are not being edited." );
         }
      }

      /// <summary>
      /// Gets if the collection is in edit mode.
      /// </summary>
      /// <returns>True if editing is allowed, otherwise False.</returns>
      public bool CanEdit( ) {
         // A collection with no owner is always editable; one with an owner is editable only
         // between BeginEdit and EndEdit.
         if ( _bAllowEdit )
            return true;
         if ( _csOwner == null )
            return true;
         return false;
      }

      /// <summary>
      /// Add Column from XML
      /// </summary>
      public Column AddFromXML( XmlTextReader xmlRead ) {
         CheckEdit( );
         Column columnNew = Column.FromXML( this, xmlRead );
         _Add( columnNew );
         return columnNew;
      }
      internal bool Add( Column column ) {
         // This skips CheckEdit and reports a duplicate by returning false rather than throwing;
         // with unique names on, _Add can still throw on a clashing name.
         if ( !_lstColumns.Contains( column ) ) {
            _Add( column );
            return true;
         }
         return false;
      }
      /// <summary>
      /// Adds a new Column to the collection.
      /// </summary>
      /// <param name="strName">Name of the new Column.</param>
      /// <returns>Reference to new Column.</returns>
      public Column Add( string strName ) {
         CheckEdit( );
         Column cvAdd = new Column( strName, Column.StorageType.Text );
         _Add( cvAdd );
         return cvAdd;
      }

      /// <summary>
      /// Adds a new Column to the collection.
      /// </summary>
      /// <param name="strName">Name of the new column.</param>
      /// <param name="ctType">Storage type.</param>
      /// <returns>Reference to new Column</returns>
      public Column Add( string strName, Column.StorageType ctType ) {
         CheckEdit( );
         Column cvAdd = new Column( strName, ctType );
         _Add( cvAdd );
         return cvAdd;
      }

      /// <summary>
      /// Adds a new Column to the collection.
      /// </summary>
      /// <param name="strName">Name of the new column.</param>
      /// <param name="typeSystem">Data type of the elements.</param>
      /// <returns>Reference to new Column</returns>
      public Column Add( string strName, Type typeSystem ) {
         CheckEdit( );
         Column cvAdd = new Column( strName, typeSystem );
         _Add( cvAdd );
         return cvAdd;
      }

      internal Column AddCopy( Column colCopy ) {
         CheckEdit( );
         Column cvAdd = new Column( colCopy );
         _Add( cvAdd );
         return cvAdd;
      }

      /// <summary>
      /// Adds a copy of an another Column to the collection.
      /// </summary>
      /// <param name="strName">The new name for the copied Column.</param>
      /// <param name="colCopy">Column to be copied.</param>
      /// <returns>Reference to new Column</returns>
      public Column AddCopy( string strName, Column colCopy ) {
         CheckEdit( );
         Column cvAdd = new Column( strName, colCopy );
         _Add( cvAdd );
         return cvAdd;
      }

      internal void AddCopy( ColumnCollection ccSource ) {
         CheckEdit( );
         Column column;
         int nNewPos;
         // nMin is the first new position, so only the appended columns get their ordinals
         // renumbered. One Reset event is raised for the whole batch instead of one Added event
         // per column.
         int nMin = _lstColumns.Count;
         foreach ( Column columnCopy in ccSource ) {
            column = new Column( columnCopy );
            nNewPos = _lstColumns.Count;
            column.Parent = this;
            column.ChangeUnits( _distanceUnit );
            _lstColumns.Add( column );
            _riIndex.Add( column, nNewPos );
         }
         _UpdateOrdinals( nMin );
         OnColumnChange( ColumnChangeType.Reset, -1 );
      }

      internal int AddSync( ColumnCollection ccSource ) {
         CheckEdit( );
         Column column;
         int nNewPos;
         int nMin = _lstColumns.Count;
         int nChanged = 0;
         // The units are synced first, so the setter converts the existing widths before the
         // copied columns, which already use the source units, are inserted.
         MeasureUnits = ccSource.MeasureUnits;
         foreach ( Column columnSync in ccSource ) {
            // Only columns whose ID is missing here are added; existing columns are left
            // untouched.
            if ( FindID( columnSync.ID ) == null ) {
               column = new Column( columnSync );
               column.Parent = this;
               // The column is placed at its source ordinal, clamped to the current end. For
               // example, source ordinal 5 with 3 columns present goes in at position 3.
               nNewPos = Math.Min( columnSync.Ordinal, _lstColumns.Count );
               _lstColumns.Insert( nNewPos, column );
               // nMin tracks the lowest insert position, so one ordinal pass from there fixes
               // every shifted column.
               nMin = Math.Min( nMin, nNewPos );
               _riIndex.Add( column, nNewPos );
               nChanged++;
            }
         }
         if ( nChanged > 0 ) {
            _UpdateOrdinals( nMin );
            OnColumnChange( ColumnChangeType.Reset, -1 );
         }
         return nChanged;
      }

      /// <summary>
      /// Adds a new Column to the collection.
      /// <para>
      /// The Column name will be modified so that it is unique.
      /// </para>
      /// </summary>
      /// <param name="strName">Name of the new Column.</param>
      /// <returns>Reference to new Column.</returns>
      public Column AddNextName( string strName ) {
         CheckEdit( );
         Column cvAdd = new Column( _FindNextName( strName, true ), Column.StorageType.Text );
         _Add( cvAdd );
         return cvAdd;
      }

      /// <summary>
      /// Adds a copy of an another column to the collection.
      /// <para>
      /// The Column name will be modified so that it is unique.
      /// </para>
      /// </summary>
      /// <param name="strName">The new name for the copied column.</param>
      /// <param name="colCopy">Column to be copied.</param>
      /// <returns>Reference to new Column</returns>
      public Column AddNextName( string strName, Column colCopy ) {
         CheckEdit( );
         Column cvAdd = new Column( _FindNextName( strName, true ), colCopy );
         _Add( cvAdd );
         return cvAdd;
      }

      /// <summary>
      /// Inserts a new Column to the collection.
      /// </summary>
      /// <param name="index">Position to insert new column at.</param>
      /// <param name="strName">Name of the new Column.</param>
      /// <param name="ctType">Storage type.</param>
      /// <returns>Reference to new Column.</returns>
      public Column Insert( int index, string strName, Column.StorageType ctType ) {
         CheckEdit( );
         Column cvInsert = new Column( strName, ctType );
         _Insert( index, cvInsert );
         return cvInsert;
      }

      /// <summary>
      /// Inserts a new Column to the collection.
      /// </summary>
      /// <param name="index">Position to insert new column at.</param>
      /// <param name="strName">Name of the new Column.</param>
      /// <param name="typeSystem">Data type of the elements.</param>
      /// <returns>Reference to new Column.</returns>
      public Column Insert( int index, string strName, Type typeSystem ) {
         CheckEdit( );
         Column cvInsert = new Column( strName, typeSystem );
         _Insert( index, cvInsert );
         return cvInsert;
      }

      /// <summary>
      /// Inserts a copy of an another column to the collection.
      /// </summary>
      /// <param name="index">Position to insert new column at.</param>
      /// <param name="strName">The new name for the copied column.</param>
      /// <param name="colCopy">Column to be copied.</param>
      /// <returns>Reference to new Column</returns>
      public Column Insert( int index, string strName, Column colCopy ) {
         CheckEdit( );
         Column cvInsert = new Column( strName, colCopy );
         _Insert( index, cvInsert );
         return cvInsert;
      }
      /// <summary>
      /// Inserts a new Column to the collection.
      /// <para>
      /// The Column name will be modified so that it is unique.
      /// </para>
      /// </summary>
      /// <param name="index">Position to insert new column at.</param>
      /// <param name="strName">Name of the new column.</param>
      /// <returns>Reference to new Column.</returns>
      public Column InsertNextName( int index, string strName ) {
         CheckEdit( );
         Column cvInsert = new Column( _FindNextName( strName, true ), Column.StorageType.Text );
         _Insert( index, cvInsert );
         return cvInsert;
      }

      /// <summary>
      /// Inserts a copy of an another column to the collection.
      /// <para>
      /// The Column name will be modified so that it is unique.
      /// </para>
      /// </summary>
      /// <param name="index">Position to insert new column at.</param>
      /// <param name="strName">The new name for the copied column.</param>
      /// <param name="colCopy">Column to be copied.</param>
      /// <returns>Reference to new Column</returns>
      public Column InsertNextName( int index, string strName, Column colCopy ) {
         CheckEdit( );
         Column cvInsert = new Column( _FindNextName( strName, true ), colCopy );
         _Insert( index, cvInsert );
         return cvInsert;
      }

      /// <summary>
      /// Removes a Column from the collection.
      /// </summary>
      /// <param name="value">Reference to existing Column.</param>
      public void Remove( Column value ) {
         CheckEdit( );
         int nIndex = _riIndex.GetIndex( value );
         if ( nIndex != -1 ) {
            Column column = _lstColumns[nIndex];
            // Removing is raised while the column is still in the list, so handlers can still read
            // it at nIndex.
            OnColumnChange( ColumnChangeType.Removing, nIndex );
            _riIndex.Remove( value );
            _lstColumns.RemoveAt( nIndex );
            column.Parent = null;
            _UpdateOrdinals( nIndex );
            OnColumnChange( ColumnChangeType.Removed, nIndex );
         }
         else
            throw new IndexOutOfRangeException( "Remove column: '" + value.ID.ToString( ) + "' not found." );
      }

      /// <summary>
      /// Removes an Column from the collection.
      /// </summary>
      /// <param name="index">Position to remove the column at.</param>
      public void RemoveAt( int index ) {
         CheckEdit( );
         Column column = _lstColumns[index];
         OnColumnChange( ColumnChangeType.Removing, index );
         _lstColumns.RemoveAt( index );
         column.Parent = null;
         // Here the list is updated before the index, the reverse of Remove; the index is rebuilt
         // or updated only through Remove and not by position.
         _riIndex.Remove( column );
         _UpdateOrdinals( index );
         OnColumnChange( ColumnChangeType.Removed, index );
      }

      /// <summary>
      /// Removes all Columns from the collection.
      /// </summary>
      public void Clear( ) {
         CheckEdit( );
         if ( _lstColumns.Count > 0 ) {
            // Parent is cleared on each column so removed columns no longer point back to this
            // collection.
            foreach ( Column column in _lstColumns )
               column.Parent = null;
            _lstColumns.Clear( );
            _riIndex.Rebuild( );
            OnColumnChange( ColumnChangeType.Reset, -1 );
         }
      }

      /// <summary>
      /// Find a column by name and add a new one if not found
      /// </summary>
      /// <param name="strName">Name of the new column.</param>
      /// <returns>Reference to new column.</returns>
      public Column FindAdd( string strName ) {
         // An existing column is returned even when editing is not allowed; CheckEdit runs only
         // when a new column has to be created.
         int nIndex = IndexOf( strName );
         if ( nIndex != -1 )
            return _lstColumns[nIndex];

         CheckEdit( );
         Column cvNew = new Column( strName, Column.StorageType.Text );
         _Add( cvNew );
         return cvNew;
      }

      /// <summary>
      /// Gets the index of the specified Column.
      /// </summary>
      /// <param name="value">Reference to existing Column.</param>
      /// <returns>Index of value, or -1 if not found.</returns>
      public int IndexOf( Column value ) {
         return _riIndex.GetIndex( value );
      }

      /// <summary>
      /// Gets the index of the specified Column.
      /// </summary>
      /// <param name="strName">Name fo the Column to find.</param>
      /// <returns>Index of value, or -1 if not found.</returns>
      public int IndexOf( string strName ) {
         for ( int nIndex = 0; nIndex < _lstColumns.Count; nIndex++ ) {
            if ( string.Compare( _lstColumns[nIndex].Name, strName, StringComparison.OrdinalIgnoreCase ) == 0 )
               return nIndex;
         }
         return -1;
      }

      /// <summary>
      /// Determines if the collection Contains a specified column.
      /// </summary>
      /// <param name="strName">Name of the column to find.</param>
      /// <returns>True if Column is found in the collection,otherwise False</returns>
      public bool Contains( string strName ) {
         return !( IndexOf( strName ) == -1 );
      }

      /// <summary>
      /// Determines if the collection Contains a specified column.
      /// </summary>
      /// <param name="value">Reference to existing Column.</param>
      /// <returns>True if Column is found in the collection,otherwise False</returns>
      public bool Contains( Column value ) {
         return _riIndex.Contains( value );
      }

      /// <summary>
      /// Find a unique name by appending numbers to it.
      /// </summary>
      /// <param name="strName">Name used as base for the column name.</param>
      /// <returns>New column name.</returns>
      public string MakeNewName( string strName ) {
         return _FindNextName( strName, true );
      }

      public Column FindID( uint uintID ) {
         return _riIndex[uintID];
      }

      public void UpdateExistingFrom(ColumnCollection ccSource )
      {
          // Only columns whose names match are updated, case-insensitively, and every match is
          // updated, not just the first. No columns are added or removed.
          MeasureUnits = ccSource._distanceUnit;
          foreach (Column columnCopy in ccSource )
          {
              IEnumerable<Column> enm = Matching(columnCopy.Name);
              foreach ( Column column in enm )
              {
                  column.UpdateFromCopy(columnCopy, true);
              }
          }
      }

      /// <summary>
      /// This function returns an array of element instance Ids.
      /// </summary>
      public ulong[] GetColumnIDs( ) {
         ulong[] alngIDs = new ulong[_lstColumns.Count];
         for ( int nIndex = 0; nIndex < _lstColumns.Count; nIndex++ )
            alngIDs[nIndex] = _lstColumns[nIndex].ID;
         return alngIDs;
      }

      /// <summary>
      /// This function returns True if this table can map to the columns of a report.
      /// </summary>
      public bool CheckColumnMappings( ulong[] auintSourceIDs ) {
         // This compares the set of IDs, not the order: equal counts and every local ID present
         // means true.
         if ( _lstColumns.Count != auintSourceIDs.Length )
            return false;
         for ( int nIndex = 0; nIndex < _lstColumns.Count; nIndex++ ) {
            if ( Array.IndexOf( auintSourceIDs, _lstColumns[nIndex].ID ) == -1 )
               return false;
         }
         return true;
      }

      /// <summary>
      /// This function returns True if this table can map to the columns of a report.
      /// </summary>
      public bool CheckColumnsExist( string[] astrSourceNames ) {
         // Names are compared case-sensitively here, unlike IndexOf and the name indexer.
         if ( _lstColumns.Count != astrSourceNames.Length )
            return false;
         for ( int nIndex = 0; nIndex < _lstColumns.Count; nIndex++ ) {
            if ( Array.IndexOf( astrSourceNames, _lstColumns[nIndex].Name ) == -1 )
               return false;
         }
         return true;
      }

      /// <summary>
      /// This function returns an array of incides.
      /// </summary>
      public int[] CreateColumnMappings( ulong[] auintSourceIDs ) {
         int[] anMaps = new int[_lstColumns.Count];
         for ( int nIndex = 0; nIndex < _lstColumns.Count; nIndex++ ) {
            // Each entry is this column's position in the source array, or -1 when the ID is
            // missing. For example, local IDs {7,9} with source {9,7} give {1,0}.
            anMaps[nIndex] = Array.IndexOf( auintSourceIDs, _lstColumns[nIndex].ID );
         }
         return anMaps;
      }

      #endregion Methods
      #region Enumeration

      /// <summary>
      /// Gets the enumerator to walk the IList.
      /// </summary>
      /// <returns>Needed to walk the collection.</returns>
      public IEnumerator GetEnumerator( ) {
         return _lstColumns.GetEnumerator( );
      }

      IEnumerator<Column> IEnumerable<Column>.GetEnumerator() {
         return _lstColumns.GetEnumerator( );
      }

      /// <summary>
      /// Gets the columns with a given name.
      /// </summary>
      /// <param name="columnName">Name of the columns to match, it is case insensitive.</param>
      /// <returns>IEnumerable collection of the matching columns.</returns>
      public IEnumerable<Column> Matching( string columnName ) {
         foreach ( Column column in _lstColumns ) {
            if ( string.Compare( column.Name, columnName, StringComparison.OrdinalIgnoreCase ) == 0 )
               yield return column;
         }
      }
      #endregion Enumeration
      #region Static Methods

      /// <summary>
      /// Loads a collection of columns from a file.
      /// </summary>
      /// <param name="strFileName">Name of the file to load.</param>
      public static ColumnCollection LoadColumns( string strFileName ) {
         ColumnCollection ccLoad = new ColumnCollection( );
         XmlTextReader xmlRead = null;
         bool bContinue = true;
         try {
            string strLoadName = MakeColumnsFileName( strFileName );
            if ( File.Exists( strLoadName ) ) {
               xmlRead = new XmlTextReader( new StreamReader( strLoadName ) );
               // Setting XmlResolver to null stops external resources from being resolved while
               // the file is parsed.
               xmlRead.XmlResolver = null;
               // Reading stops at the first closing "columns" element. A missing file gives an
               // empty collection rather than an exception.
               while ( xmlRead.Read( ) ) {
                  switch ( xmlRead.NodeType ) {
                  case XmlNodeType.Element:
                     switch ( xmlRead.Name ) {
                     case "columns":
                        ccLoad.MeasureUnits = LengthHelper.CreateUnit( xmlRead.GetAttribute( "units" ) );
                        break;
                     case "column":
                        // The new collection has no owner, so AddFromXML passes its edit check
                        // without BeginEdit.
                        ccLoad.AddFromXML( xmlRead );
                        break;
                     default:
                        break;
                     }
                     break;
                  case XmlNodeType.EndElement:
                     if ( xmlRead.Name == "columns" )
                        bContinue = false;
                     break;
                  default:
                     break;
                  }
                  if ( !bContinue )
                     break;
               }
            }
         }
         finally {
            if ( xmlRead != null ) {
               xmlRead.Close( );
               xmlRead = null;
            }
         }
         return ccLoad;
      }

      /// <summary>
      /// Saves a collection of columns to a file.
      /// </summary>
      /// <param name="strFileName">Name of the file to save.</param>
      /// <param name="ccSave">Collection of columns to save.</param>
      public static void SaveColumns( string strFileName, IColumnCollection ccSave ) {
         XmlTextWriter xmlWrite = null;
         // The units attribute is written only for a ColumnCollection; other IColumnCollection
         // types save their columns without units.
         ColumnCollection colSave = ccSave as ColumnCollection;
         try {
            xmlWrite = new XmlTextWriter( new StreamWriter( strFileName, false, Encoding.UTF8 ) );
            xmlWrite.Formatting = Formatting.Indented;

            xmlWrite.WriteStartElement( "columns" );
            if ( colSave != null )
               xmlWrite.WriteAttributeString( "units", colSave.MeasureUnits.Symbol );
            for ( int nIndex = 0; nIndex < ccSave.Count; nIndex++ )
               Column.ToXML( ccSave[nIndex], xmlWrite );

            xmlWrite.WriteEndElement( );
         }
         finally {
            if ( xmlWrite != null ) {
               xmlWrite.Close( );
               xmlWrite = null;
            }
         }
      }

      /// <summary>
      /// Makes a columns file name from another file.
      /// </summary>
      /// <param name="strFileName">Name to make the columns file name from.</param>
      /// <returns>The columns file name.</returns>
      public static string MakeColumnsFileName( string strFileName ) {
         if ( string.IsNullOrEmpty( strFileName ) )
            return string.Empty;

         // A name that already ends in ".columns" is kept; otherwise the suffix is appended, so
         // "a.rpt" becomes "a.rpt.columns". A null or empty name gives an empty string.
         if ( string.Compare( Path.GetExtension( strFileName ), ".columns", StringComparison.OrdinalIgnoreCase ) == 0 )
            return Path.Combine( Path.GetDirectoryName( strFileName ), Path.GetFileName( strFileName ) );

         return Path.Combine( Path.GetDirectoryName( strFileName ), Path.GetFileName( strFileName ) + ".columns" );
      }

      /// <summary>
      /// Returns True if all columns are standard.
      /// </summary>
      /// <param name="ccCheck">Collection of columns.</param>
      /// <returns>True is the column structures are default.</returns>
      public static bool AreAllColumnsStandard( IColumnCollection ccCheck ) {
         // Create template column
         Column cvCheck = Column.CreateTemplate( "Unchanged", Column.StorageType.Text );
         for ( int nIndex = 0; nIndex < ccCheck.Count; nIndex++ ) {
            // Compare the the structure
            if ( cvCheck.GetStructureDifference( ccCheck[nIndex] ) != Column.Difference.None )
               return false;
         }
         return true;
      }
      #endregion Static Methods
      #region Events
      /// <summary>
      /// For handling an edit started event.
      /// </summary>
      public event EventHandler EditStarted;

      /// <summary>
      /// Raises the EditStarted event. A derived class should call the base class's OnEditStarted method
      /// when overriding OnEditStarted in order to ensure base classes are notified.
      /// </summary>
      protected internal virtual void OnEditStarted( ) {
         // if someone is listening, fire the event
         if ( EditStarted != null )
            EditStarted( this, EventArgs.Empty );
      }

      /// <summary>
      /// For handling an edit complete event.
      /// </summary>
      public event EventHandler EditCompleted;
      /// <summary>
      /// Raises the EditCompleted event. A derived class should call the base class's OnEditCompleted method
      /// when overriding OnEditCompleted in order to ensure base classes are notified.
      /// </summary>
      protected internal virtual void OnEditCompleted( ) {
         // if someone is listening, fire the event
         if ( EditCompleted != null )
            EditCompleted( this, EventArgs.Empty );
      }

      protected internal virtual void OnColumnChange( ColumnChangeType lctChange, int nIndex ) {
         // The change counter goes up even when no handler is attached, so ChangeCount records
         // every structural change.
         _intChangeCount++;
         if ( _evtColumnChange != null )
            _evtColumnChange( this, new ColumnChangeEventArgs( lctChange, nIndex ) );
      }

      /// <summary>
      /// For handling a column change event.
      /// </summary>
      private event ColumnChangeEventHandler _evtColumnChange;
      /// <summary>
      /// For handling a column change event.
      /// </summary>
      public event ColumnChangeEventHandler ColumnChange {
         add {
            _evtColumnChange += value;
         }
         remove {
            _evtColumnChange -= value;
         }
      }
      #endregion Events

      #region Internal Methods

      internal void AlignOrder( IIdenifiableCollection<uint, Column> idrcSource ) {
         IDIndexComparer32<Column> comparer = new IDIndexComparer32<Column>( idrcSource );
         // Sorting reorders the list in place, so the ordinals and then the ID index must be
         // rebuilt afterwards.
         _lstColumns.Sort( comparer );
         _UpdateOrdinals( 0 );
         _riIndex.Rebuild( );
      }

      internal Column.Difference GetDifference( ColumnCollection ccCompare ) {
         // A different count is a structural difference. Otherwise columns are compared by
         // position; any structural difference wins at once, and a visual difference is reported
         // only when there is no structural one.
         if ( ccCompare.Count != this.Count )
            return Column.Difference.Structure;
         int nChanges = 0;
         for ( int nIndex = 0; nIndex < this.Count; nIndex++ ) {
            switch ( this[nIndex].GetDifference( ccCompare[nIndex] ) ) {
            case Column.Difference.Structure:
               return Column.Difference.Structure;
            case Column.Difference.Visual:
               nChanges++;
               break;
            default:
               break;
            }
         }
         if ( nChanges > 0 )
            return Column.Difference.Visual;
         return Column.Difference.None;
      }

      internal void SetFrom( ColumnCollection rcSource ) {
         CheckEdit( );
         // The unit is assigned directly, without converting any widths, because the cleared list
         // is refilled with copies already in the source units.
         _distanceUnit = rcSource._distanceUnit;
         _lstColumns.Clear( );
         Column column;
         for ( int nIndex = 0; nIndex < rcSource._lstColumns.Count; nIndex++ ) {
            column = new Column( rcSource._lstColumns[nIndex] );
            column.Parent = this;
            _lstColumns.Add( column );
         }
         _UpdateOrdinals( 0 );
         _riIndex.Rebuild( );
         OnColumnChange( ColumnChangeType.Reset, -1 );
      }

      internal void UpdateOwner( ICellStore csOwner ) {
         _csOwner = csOwner;
         // After the owner changes, the index is pointed at the same list again.
         _riIndex.UpdateSource( _lstColumns, false );

      }

      /// <summary>
      /// Removes cell store
      /// </summary>
      internal void Detatch( ) {
         _csOwner = null;
      }

      internal void CheckEdit( ) {
         if ( !CanEdit( ) ) {
            LogMessageBuilder msg = new LogMessageBuilder( "Column Collection", AdditionalInfo.CallStack, MessageType.Error );
            msg.Write( "Check Edit - editing not enabled." );
            AppLog.Output.Write( msg );
            throw new ReadOnlyException( "Column collection is read only." );
         }
      }

      internal void CheckName( Column colSource, string newName ) {
         // The check runs only when unique names are enabled. Renaming a column to its own name,
         // ignoring case, is allowed.
         if ( _bUniqueNames ) {
            Column match = this[ newName ];
            if ( match != null && !object.ReferenceEquals( match, colSource ) )
               throw new ArgumentException( "The column name already exists in the collection." );
         }
      }

      internal void FireChanged( int intColumn ) {

         OnColumnChange( ColumnChangeType.Changed, intColumn );
      }


      /// <summary>
      /// Moves position of a column.
      /// </summary>
      /// <param name="cvMove">Existing Column</param>
      /// <param name="nNewPos">New position index of the column.</param>
      /// <returns>True if successfull</returns>
      internal bool MoveTo( Column cvMove, int nNewPos ) {
         CheckEdit( );
         // This search uses reference equality on the list, not the ID index.
         int nIndex = _lstColumns.IndexOf( cvMove );
         if ( ( nIndex != -1 ) && ( nNewPos >= 0 ) && ( nNewPos < _lstColumns.Count ) ) {
            // Removing
            OnColumnChange( ColumnChangeType.Removing, nIndex );
            _lstColumns.RemoveAt( nIndex );
            // A move is reported as Removing, Removed, then Added, so listeners see it as a delete
            // followed by an insert.
            OnColumnChange( ColumnChangeType.Removed, nIndex );

            // Adding
            _lstColumns.Insert( nNewPos, cvMove );
            // Only positions from the lower of the old and new index onward shift, so renumbering
            // starts there.
            _UpdateOrdinals( Math.Min( nIndex, nNewPos ) );
            _riIndex.Rebuild( );
            OnColumnChange( ColumnChangeType.Added, nNewPos );


            return true;
         }
         return false;
      }

      /// <summary>
      /// Moves position of a column.
      /// </summary>
      /// <param name="cvMove">Existing Column</param>
      /// <param name="nAmount">Number of positions to move the column by.</param>
      /// <returns>True if successfull</returns>
      internal bool MoveItem( Column cvMove, int nAmount ) {
         CheckEdit( );
         int nIndex = _lstColumns.IndexOf( cvMove );
         if ( nIndex != -1 ) {
            // The target is the current position plus the offset. For example, index 2 with amount
            // -1 goes to 1; a target outside the list returns false and leaves it unchanged.
            int nNewPos = nIndex + nAmount;
            if ( ( nNewPos >= 0 ) && ( nNewPos < _lstColumns.Count ) ) {
               // Removing
               OnColumnChange( ColumnChangeType.Removing, nIndex );
               _lstColumns.RemoveAt( nIndex );
               OnColumnChange( ColumnChangeType.Removed, nIndex );

               // Adding
               _lstColumns.Insert( nNewPos, cvMove );
               _UpdateOrdinals( Math.Min( nIndex, nNewPos ) );
               _riIndex.Rebuild( );
               OnColumnChange( ColumnChangeType.Added, nNewPos );

               return true;
            }
         }
         return false;
      }
      #endregion Internal Methods
      #region Private Methods

      /// <summary>
      /// Find a unique name by appending numbers to it.
      /// </summary>
      /// <param name="strName">Name used as base for the column name.</param>
      /// <param name="bTryOrigional">True to try the origional name first.</param>
      /// <returns>New column name.</returns>
      private string _FindNextName( string strName, bool bTryOrigional ) {
         // Clean the name
         strName = Column.CleanName( strName, 3 );

         string strWork;
         int intCount;

         // When the original name is free it is used as is; otherwise suffixes start at " 02".
         // Without trying the original, numbering starts at " 01". For example, "Cost" taken gives
         // "Cost 02".
         if ( bTryOrigional ) {
            intCount = 2;
            strWork = strName;
         }
         else {
            intCount = 1;
            strWork = string.Format( "{0} {1:00}", strName, intCount++ );
         }
         // The name check ignores case, so "cost" also counts as taken.
         while ( Contains( strWork ) )
            strWork = string.Format( "{0} {1:00}", strName, intCount++ );
         return strWork;
      }


      /// <summary>
      /// Adds a column to the internal list.
      /// </summary>
      private int _Add( Column value ) {
         // With unique names on, a clash is judged by name; otherwise only the same instance being
         // added twice is rejected.
         if ( _bUniqueNames ) {
            if ( Contains( value.Name ) )
               throw new ArgumentException( @"A Column with name '" + value.Name + @"' already exists on the ColumnCollection", "Column" );
         }
         else {
            if ( Contains( value ) )
               throw new ArgumentException( "Column already exists in the ColumnCollection", "Column" );
         }
         int intIndex = _lstColumns.Count;
         value.Parent = this;
         _lstColumns.Add( value );
         _riIndex.Add( value, intIndex );
         // Ordinals are set before ChangeUnits and the event, so handlers see a correct Ordinal.
         _UpdateOrdinals( intIndex );
         // A new column is converted into this collection's unit, which may not be the unit it was
         // created in.
         value.ChangeUnits( _distanceUnit );
         OnColumnChange( ColumnChangeType.Added, intIndex );
         return intIndex;
      }

      /// <summary>
      /// Inserts a column to the internal list.
      /// </summary>
      private void _Insert( int index, Column value ) {
         if ( _bUniqueNames ) {
            if ( Contains( value.Name ) )
               throw new ArgumentException( @"A Column with name '" + value.Name + @"' already exists on the ColumnCollection", "Column" );
         }
         else {
            if ( Contains( value ) )
               throw new ArgumentException( "Column already exists in the ColumnCollection", "Column" );
         }
         value.Parent = this;
         // The index must be in the range 0 to Count, or List.Insert throws after Parent has
         // already been set.
         _lstColumns.Insert( index, value );
         _riIndex.Add( value, index );
         _UpdateOrdinals( index );
         value.ChangeUnits( _distanceUnit );
         OnColumnChange( ColumnChangeType.Added, index );
      }

      /// <summary>
      /// Updates the index of the columns starting at `intStart'.
      /// </summary>
      /// <param name="intStart">First index to update.</param>
      private void _UpdateOrdinals( int intStart ) {
         for ( int intIndex = intStart; intIndex < _lstColumns.Count; intIndex++ )
            _lstColumns[intIndex].Ordinal = intIndex;
      }

      /// <summary>
      /// Finds a Column by an string name.
      /// </summary>
      /// <param name="strName">Name of Coulmn being searched for.</param>
      /// <returns>The index of the item or -1 if not found.</returns>
      private int _FindByName( string strName ) {
         for ( int intCount = 0; intCount < _lstColumns.Count; intCount++ ) {
            if ( string.Compare( strName, this[intCount].Name, StringComparison.OrdinalIgnoreCase ) == 0 )
               return intCount;
         }
         return -1;
      }
      #endregion Private Methods
   }
}
