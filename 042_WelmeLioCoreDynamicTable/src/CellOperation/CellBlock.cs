/*
 * Holds a block of cell values keyed by Column and Row objects, together with the column and row
 * collections that the block owns. A block can be built empty, cloned, read back from a binary
 * stream, or parsed from delimited text. The binary form is always the int shape first, then
 * columns, rows and cells, and the reading constructor consumes them in that same order. Shape
 * flags record what kind of selection the block holds. BeginLoad and EndLoad wrap bulk loading of
 * cells and columns.
 */
using System;
using System.Security.AccessControl;
using System.IO;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Serialisation;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Helper;
using IIdenifiableColumnsCollection = WelmeLio.Core.Collections.Interfaces.IIdenifiableCollection<uint, WelmeLio.Core.DynamicTable.ReportSource.Column>;
using IColumnCollection = WelmeLio.Core.DynamicTable.Interfaces.IColumnCollection;
using IRowCollection = WelmeLio.Core.DynamicTable.Interfaces.IRowCollection;

namespace WelmeLio.Core.DynamicTable.CellOperation
{
  [Serializable]
  public class CellBlock: IDisposable, ICellStore, ICellSource
  {
    // Instance Data
    [NonSerialized]
    private bool _bDisposed = false;

    /// <summary>
    /// Flag set that FromDelimetedText derives from the cell count, UpdateShape replaces, Clear
    /// resets to None, and the binary form stores as an int.
    /// </summary>
    private CellBlock.Shape _cbsBlockShape;
    private ColumnCollection _ccColumns;
    private RowCollection _rcRows;
    private CellCollection _ccCells;

    // Instance methods
    public CellBlock( )
    {
      _ccColumns = new ColumnCollection( this );
      _rcRows = new RowCollection( this );
      _ccCells = new CellCollection( );
    }
    /// <summary>
    /// Used by Clone: the new collections are built from the source's collections with this block
    /// as their owner, and the shape value is copied across.
    /// </summary>
    private CellBlock( CellBlock tblCopy )
    {
      _ccColumns = new ColumnCollection( this, tblCopy.Columns );
      _rcRows = new RowCollection( this, tblCopy.Rows );
      _ccCells = new CellCollection( tblCopy.Cells );
      _cbsBlockShape = tblCopy._cbsBlockShape;
    }
    /// <summary>
    /// The same ID map goes to columns, rows and cells, so cells resolve to the columns and rows as
    /// they were mapped. With bNewIDs the map is seeded from Column.NextID and Row.NextID so that
    /// loaded items get fresh IDs; otherwise the transparent map keeps the IDs that were stored.
    /// </summary>
    public CellBlock( BinaryReader binaryReader, bool bNewIDs )
    {
      IIDMap mapFilterIDs =
        ( bNewIDs )
        ? new IDMap(Column.NextID, Row.NextID)
        : new IDMapTransparent();

      _cbsBlockShape = (CellBlock.Shape) binaryReader.ReadInt32( );
      _ccColumns = new ColumnCollection( this, binaryReader, mapFilterIDs );
      _rcRows = new RowCollection( this, binaryReader, mapFilterIDs );
      _ccCells = new CellCollection( binaryReader, mapFilterIDs );
    }
    public void Dispose( )
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }
    /// <summary>
    /// Only a call from Dispose() drops the collection references; the finalizer passes false and
    /// touches nothing. The flag is set either way, and after that every accessor that calls
    /// _CheckDisposed throws ObjectDisposedException.
    /// </summary>
    protected virtual void Dispose( bool bDisposing )
    {
      if( !_bDisposed )
      {
        if( bDisposing )
        {
          _ccColumns = null;
          _rcRows = null;
          _ccCells = null;
        }
      }
      _bDisposed = true;
    }
    protected bool _Disposed
    {
      get { return ( _bDisposed ); }
    }
    protected void _CheckDisposed( )
    {
      if( _bDisposed )
        throw new ObjectDisposedException( GetType( ).Name );
    }
    ~CellBlock( )
    {
      Dispose( false );
    }

    /// <summary>
    /// Runs after serializer deserialization and hands the row and column collections this block as
    /// owner again.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    private void OnDeserialized( System.Runtime.Serialization.StreamingContext context )
    {
      _rcRows.UpdateOwner( this );
      _ccColumns.UpdateOwner( this );
    }

    //- Instance Properties
    public CellBlock.Shape BlockShape
    {
      // Masks out the All, Rows and Columns bits; for example Block|Rows (0x1002) is reported as
      // Block (0x0002). Use the Is... methods to test those other bits.
      get { return ( _cbsBlockShape & ( Shape.Single | Shape.Block ) ); }
    }
    public bool IsSingle( )
    {
      return ( ( _cbsBlockShape & Shape.Single ) != 0 );
    }
    public bool IsAll()
    {
      return ( ( _cbsBlockShape & Shape.All ) != 0 );
    }
    public bool IsBlock( )
    {
      return ( ( _cbsBlockShape & Shape.Block ) != 0 );
    }
    public bool IsRows( )
    {
      return ( ( _cbsBlockShape & Shape.Rows ) != 0 );
    }
    public bool IsColumns( )
    {
      return ( ( _cbsBlockShape & Shape.Columns ) != 0 );
    }
    public int CellCount
    {
      get { return ( _ccCells.Count ); }
    }

    public ColumnCollection Columns
    {
      get
      {
        _CheckDisposed( );
        return ( _ccColumns );
      }
    }
    
    /// <summary>
    /// Explicit interface form that returns the same collection as Columns, typed as the interface.
    /// </summary>
    IColumnCollection ICellSource.Columns
    {
      get
      {
        _CheckDisposed( );
        return ( _ccColumns );
      }
    }

    public RowCollection Rows
    {
      get
      {
        _CheckDisposed( );
        return ( _rcRows );
      }
    }

    IRowCollection ICellSource.Rows
    {
      get
      {
        _CheckDisposed( );
        return ( _rcRows );
      }
    }

    internal CellCollection Cells
    {
      get
      {
        _CheckDisposed( );
        return ( _ccCells );
      }
    }
    /// <summary>
    /// Goes through the internal property, so the interface path gets the same disposed check.
    /// </summary>
    CellCollection ICellStore.Cells
    {
      get
      {
        return ( this.Cells );
      }
    }

    /// <summary>
    /// Converts positions into Column and Row objects first, because cells are keyed by those
    /// objects rather than by index.
    /// </summary>
    public object this[ int nRow, int nColumn ]
    {
      get
      {
        _CheckDisposed( );
        return ( _ccCells[ _ccColumns[ nColumn ], _rcRows[ nRow ] ] );
      }
      set
      {
        _CheckDisposed( );
        _ccCells[ _ccColumns[ nColumn ], _rcRows[ nRow ] ] = value;
      }
    }
    public object this[ int nRow, Column column ]
    {
      get
      {
        _CheckDisposed( );
        return ( _ccCells[ column, _rcRows[ nRow ] ] );
      }
      set
      {
        _CheckDisposed( );
        _ccCells[ column, _rcRows[ nRow ] ] = value;
      }
    }
    public object this[ Row row, Column column ]
    {
      get
      {
        _CheckDisposed( );
        return ( _ccCells[ column, row ] );
      }
      set
      {
        _CheckDisposed( );
        _ccCells[ column, row ] = value;
      }
    }

    //- Instance Methods
    public void BeginLoad( )
    {
      _ccCells.Loading = true;
      _ccColumns.BeginEdit( );
    }
    public void EndLoad( )
    {
      _ccCells.Loading = false;
      _ccColumns.EndEdit( );
    }

    /// <summary>
    /// The value is stored under the source's own Column and Row objects. The Contains checks stop
    /// a second cell from the same row or column from adding that row or column twice; a missing
    /// row is wrapped in a new Row owned by this block, and a missing column is added as a copy.
    /// </summary>
    public void AddCell( ICellSource rsFrom, int nRow, int nColumn )
    {
      Column clThis = rsFrom.Columns[nColumn];
      Row rwThis = rsFrom.Rows[nRow];
      _ccCells[ clThis, rwThis ] = rsFrom[ rwThis, clThis ];

      if( !_rcRows.Contains( rwThis ) )
      {
        _rcRows.Add( new Row( this, rwThis ) );
      }

      if( !_ccColumns.Contains( clThis ) )
      {
        _ccColumns.AddCopy( clThis );
      }
    }

    /// <summary>
    /// Columns are reordered only when the source's column collection is an identifiable collection
    /// keyed by uint; rows are always aligned.
    /// </summary>
    public void AlignContent(ICellSource rsFrom)
    {
      IIdenifiableColumnsCollection icsColumnsManage = rsFrom.Columns as IIdenifiableColumnsCollection;

      if(icsColumnsManage != null)
      {
        _ccColumns.AlignOrder(icsColumnsManage);
      }
      //else the column collection has been replaced by a manual colleciton so we are out of sync

      _rcRows.AlignOrder(rsFrom.Rows);
    }

    /// <summary>
    /// Empties cells, then rows, then columns, and sets the shape back to None.
    /// </summary>
    public void Clear( )
    {
      _ccCells.Clear( );
      _rcRows.Clear( );
      _ccColumns.Clear( );

      _cbsBlockShape = Shape.None;
    }

    // Instance methods - file access methods
    public static void ToFile( string strFileName, CellBlock cellBlock )
    {
      // Create truncates an existing file, so no bytes from an earlier, longer save remain.
      using( FileStream streamOut = new FileStream( strFileName, FileMode.Create, FileSystemRights.WriteData, FileShare.Read, 32768, FileOptions.SequentialScan ) )
      {
        // The write order must match the binary constructor: shape as an int, then columns, rows
        // and cells.
        BinaryWriter binaryOut = new BinaryWriter( streamOut );
        binaryOut.Write( (int) cellBlock._cbsBlockShape );
        cellBlock.Columns.WriteBinary( binaryOut );
        cellBlock.Rows.WriteBinary( binaryOut );
        cellBlock.Cells.WriteBinary( binaryOut );
      }
    }
    /// <summary>
    /// Opens the file read-only and hands the stream to the binary constructor; the stream is
    /// closed before the block is returned.
    /// </summary>
    public static CellBlock FromFile( string strFileName, bool bNewIDs )
    {
      CellBlock csReturn = null;

      using( FileStream streamIn = new FileStream( strFileName, FileMode.Open, FileSystemRights.ReadData, FileShare.Read, 32768, FileOptions.SequentialScan ) )
      {
        BinaryReader binaryIn = new BinaryReader( streamIn );
        csReturn = new CellBlock( binaryIn, bNewIDs );
      }
      return ( csReturn );
    }
    /// <summary>
    /// Each accepted line becomes a new row. A column is added whenever a line has more fields than
    /// there are columns so far, named from i+1 with two digits: i=0 gives "Column 01" and i=9
    /// gives "Column 10". For lines "a,b" then "c,d,e", the third column appears on the second row,
    /// so the first row has no cell for it. Unless bAllowEmptyLines is set, lines whose fields are
    /// all null or empty are skipped.
    /// </summary>
    public static CellBlock FromDelimetedText( string strSource, DelimeterSet taTokens, bool bAllowEmptyLines, int maxCellSize, out bool nTrailingLine )
    {
      CellBlock cellTable = new CellBlock( );
      try
      {
        cellTable.Columns.BeginEdit();

        using(StringReader sreader = new StringReader( strSource ) )
        using(TextDataReader reader = new TextDataReader( sreader, CellParserFactory.FromTokenSet(taTokens, maxCellSize)))
        {
          while(reader.Read())
          {
            if( bAllowEmptyLines || IsLineValid(reader))
            {
              Row row = new Row(cellTable);
              cellTable.Rows.Add(row);

              for(int i=0; i<reader.FieldCount; i++)
              {
                Column column;
                if(i >= cellTable.Columns.Count)
                {
                  column = cellTable.Columns.Add(string.Format("Column {0:00}", i+1));
                }else
                {
                  column = cellTable.Columns[i];
                }
                cellTable.Cells[column, row] = reader[i];
              }
            }
          }
          nTrailingLine = reader.HadTrailingLine;
        }
        
        // The shape follows the number of stored cells, not the number of rows: 0 gives None, 1
        // gives Single, and anything more gives Block.
        switch(cellTable.CellCount)
        {
          case 0:
            cellTable._cbsBlockShape = Shape.None;
            break;

          case 1:
            cellTable._cbsBlockShape = Shape.Single;
            break;

          default:
            cellTable._cbsBlockShape = Shape.Block;
            break;
        }
      }
      finally
      {
        // Sits in finally so the column edit opened above is closed even when parsing throws.
        cellTable.Columns.EndEdit();
      }
      return ( cellTable );
    }

    /// <summary>
    /// Returns true at the first field that is neither null nor empty, so one non-empty field is
    /// enough to keep the line.
    /// </summary>
    private static bool IsLineValid(TextDataReader textData)
    {
      for(int nField = 0; nField < textData.FieldCount; nField++)
      {
        if(textData[nField] != null && textData[nField].Length > 0)
        {
          return(true);
        }
      }
      return(false);
    }

    public CellBlock Clone( )
    {
      return ( new CellBlock( this ) );
    }

    public Row CreateRow( )
    {
      _CheckDisposed( );
      return ( new Row( this ) );
    }

    /// <summary>
    /// The array is sized to the current column count and filled by the row.
    /// </summary>
    public object[] GetRowData( int nRow )
    {
      _CheckDisposed( );
      object[] aValues = new object[ _ccColumns.Count ];
      _rcRows[ nRow ].GetValues( aValues );
      return ( aValues );
    }

    /// <summary>
    /// Replaces the whole flag value instead of OR-ing in new bits.
    /// </summary>
    public void UpdateShape( CellBlock.Shape shpNew )
    {
      _cbsBlockShape = shpNew;
    }

    // Nested definitions
    [Flags]
    public enum Shape
    {
      /// <summary>
      /// Single, Block and All use the low bits and Rows and Columns the high bits, so a value can
      /// combine a kind with a direction.
      /// </summary>
      None = 0x0000,
      Single = 0x0001,
      Block = 0x0002,
      All = 0x0004,
      Rows = 0x1000,
      Columns = 0x2000
    }
  }
}
