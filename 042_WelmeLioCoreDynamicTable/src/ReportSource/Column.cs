/*
 * Describes one column of a dynamic table: its name, storage type, display format, null text and
 * optional display settings such as read-only, width, wrap, alignment and text-editor use, where
 * null means unset. A column can stand alone or belong to one ColumnCollection. While it belongs,
 * every public setter first asks the collection to permit the edit, then bumps the change count
 * and tells the collection which ordinal changed. Columns round-trip through a fixed-order binary
 * layout (WriteBinary and the BinaryReader constructor) and through a "column" XML element (ToXML
 * and FromXML). Identity is a process-wide numeric ID drawn from NextID, and hashing and
 * column-to-column equality and ordering rest on it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.Measurement.Distance;
using WelmeLio.Core.Measurement.Distance.Interface;
using WelmeLio.Core.Measurement.Distance.Units.Machine;

namespace WelmeLio.Core.DynamicTable.ReportSource
{
  /// <summary>
  /// Column defination
  /// </summary>
  [Serializable]
  public class Column: IIdenifiable<uint>, IColumnDescriptor, IComparable
  {
    #region Subtypes

    /// <summary>
    /// Returned by GetDifference and GetStructureDifference: Structure when the columns hold
    /// different kinds of data, Visual when only presentation settings differ.
    /// </summary>
    internal enum Difference
    {
      /// <summary>The columns are identical</summary>
      None,
      /// <summary>The columns are visually different</summary>
      Visual,
      /// <summary>The columns are structually different</summary>
      Structure
    }

    /// <summary>
    /// Horizontal text alignment
    /// </summary>
    public enum HAlignment
    {
      /// <summary>
      /// Alignment is written to binary as its int value and read back by casting, so member order
      /// here is part of the stored format; the same holds for StorageType.
      /// </summary>
      Center,
      Left,
      Right
    }

    /// <summary>
    /// Data storage type
    /// </summary>
    public enum StorageType
    {
      /// <summary>Text formatted strings</summary>
      Text,
      /// <summary>Date values</summary>
      Date,
      /// <summary>Time values</summary>
      Time,
      /// <summary>Date and Time values</summary>
      DateTime,
      /// <summary>Currency numberic values</summary>
      Currency,
      /// <summary>Percent numberic values</summary>
      Percent,
      /// <summary>Integer numberic values</summary>
      Number,
      /// <summary>Floating point numberic values</summary>
      Decimal,
      /// <summary>True and False values</summary>
      Boolean
    }

    #endregion Subtypes

    #region Variable Decelerations

    /// <summary>
    /// Owning collection, or null for a free-standing column; not serialized, and set through
    /// Parent except in FromXML, which assigns it directly.
    /// </summary>
    [ NonSerialized() ] private ColumnCollection _ccParent;
    private StorageType _storageType;
    private string _strName = String.Empty;
    private string _strFormat = String.Empty;
    private string _strNullText = String.Empty;
    /// <summary>
    /// The nullable settings use null for unset; binary output encodes null as -1 and true or false
    /// as 1 or 0.
    /// </summary>
    private bool? _bReadOnly;
    /// <summary>
    /// Stays -1 while the column is outside a collection; the Parent setter restores -1 on removal.
    /// </summary>
    private int _nOrdinal = - 1;
    private ILength _lenOutputWidth;
    private bool? _bAllowWrap;
    private HAlignment? _alAlignment;
    private bool? _bUseTextEditor;
    /// <summary>
    /// Readonly identity: a fresh NextID value for new and renamed copies, the source's ID for
    /// plain copies, and an idMap result when read from binary.
    /// </summary>
    private readonly uint _uintID;
    [ NonSerialized() ] private Type _typeSystem;
    /// <summary>
    /// Counts changes made through setters; the copy constructor carries it over, and it is not
    /// serialized.
    /// </summary>
    [ NonSerialized() ] private int _intChangeCount;

    /// <summary>
    /// Upper bound for cleaned names; CleanName subtracts caller-reserved space from it.
    /// </summary>
    private const int c_intMaxNameLength = 256;

    /// <summary>
    /// Shared counter behind NextID, advanced only under the lock there.
    /// </summary>
    private static uint s_uintColumnID;
    private static readonly Regex s_reClean = new Regex( @"\s" );

    #endregion Variable Decelerations

    #region Constructors/Descructors

    /// <summary>
    /// Creates a new table column
    /// </summary>
    private Column()
    {
      _uintID = NextID();
    }

    /// <summary>
    /// Builds a free-standing column from a storage type; AutoConfigure runs with true only after
    /// _SetType, so it sees the final type.
    /// </summary>
    internal Column( string strName, StorageType ctType )
    {
      _uintID = NextID();
      _strName = CleanName( strName, 0 );
      _SetType( ctType );
      this.AutoConfigure( true );
    }

    /// <summary>
    /// Same as above, but maps a CLR type to a storage type first, so typeof(int) yields Number and
    /// SystemType then reports long.
    /// </summary>
    internal Column( string strName, Type typeSystem )
    {
      _uintID = NextID();
      _strName = CleanName( strName, 0 );
      _SetType( typeSystem );
      this.AutoConfigure( true );
    }

    /// <summary>
    /// Copies every setting from colCopy via the chained constructor, then replaces the name and
    /// the copied ID, so the result is a distinct column under Equals.
    /// </summary>
    internal Column( string strName, Column colCopy ): this( colCopy )
    {
      _strName = CleanName( strName, 0 );
      _uintID = NextID();
    }

    /// <summary>
    /// The copy keeps the source's ID, so Equals and GetHashCode treat it as the same column; the
    /// parent is not copied, leaving the copy free-standing but with the source's ordinal.
    /// </summary>
    internal Column( Column colCopy )
    {
      _uintID = colCopy._uintID;
      _strName = colCopy._strName;
      _storageType = colCopy._storageType;
      _strFormat = colCopy._strFormat;
      _strNullText = colCopy._strNullText;
      _bReadOnly = colCopy._bReadOnly;
      _nOrdinal = colCopy._nOrdinal;
      // The width is cloned rather than shared with the source.
      if(colCopy._lenOutputWidth != null)
        _lenOutputWidth = (ILength)colCopy._lenOutputWidth.Clone();
      else
        _lenOutputWidth = null;
      _bAllowWrap = colCopy._bAllowWrap;
      _alAlignment = colCopy._alAlignment;
      _bUseTextEditor = colCopy._bUseTextEditor;
      _intChangeCount = colCopy._intChangeCount;
      // SystemType is derived from the storage type rather than copied.
      _typeSystem = ColumnTypeToSystemType( _storageType );
    }

    /// <summary>
    /// Reads the fields in exactly the order WriteBinary writes them, so the two must change
    /// together; any mismatch shifts every later read.
    /// </summary>
    internal Column( BinaryReader binaryReader, IIDMap idMap )
    {
      _strName = binaryReader.ReadString();
      _storageType = (StorageType)binaryReader.ReadInt32();
      _strFormat = binaryReader.ReadString();
      _strNullText = binaryReader.ReadString();

      // Tri-state flags come back from -1, 0 or 1; -1 leaves the field null, and values other than
      // -1 and 1 read as false.
      int intVal = binaryReader.ReadInt16();
      if(intVal != -1)
        _bReadOnly = intVal == 1 ? true : false;

      // A "-" marker stands for no width, and then no double follows; otherwise the marker is the
      // unit symbol written by WriteBinary.
      string strUnit = binaryReader.ReadString();
      if(strUnit != "-")
      {
        double dblWidth = binaryReader.ReadDouble();
        _lenOutputWidth = LengthHelper.FromUnits( dblWidth, strUnit );
      }

      intVal = binaryReader.ReadInt16();
      if(intVal != -1)
        _bAllowWrap = intVal == 1 ? true : false;

      // Alignment is stored as a 32-bit int, unlike the 16-bit tri-state flags.
      intVal = binaryReader.ReadInt32();
      if(intVal != -1)
        _alAlignment = (HAlignment)intVal;

      intVal = binaryReader.ReadInt16();
      if(intVal != -1)
        _bUseTextEditor = intVal == 1 ? true : false;

      // The stored ID is passed through idMap instead of used directly, and NextID is not called
      // here.
      _uintID = idMap.MapColumnID( binaryReader.ReadUInt32() );

      _typeSystem = ColumnTypeToSystemType( _storageType );
    }

    /// <summary>
    /// Writes name, type as int, format, null text, read-only, width as unit symbol plus value or a
    /// lone "-", wrap, alignment, text-editor flag, then the ID.
    /// </summary>
    public void WriteBinary( BinaryWriter binaryWriter )
    {
      binaryWriter.Write( _strName );
      binaryWriter.Write( (int)_storageType );
      binaryWriter.Write( _strFormat );
      binaryWriter.Write( _strNullText );

      binaryWriter.Write( _bReadOnly == null ? (short)-1 : (_bReadOnly.Value ? (short)1 : (short)0) );
      if(_lenOutputWidth != null)
      {
        binaryWriter.Write( _lenOutputWidth.Unit.Symbol );
        binaryWriter.Write( _lenOutputWidth.Value );
      }
      else
        binaryWriter.Write( "-" );
      binaryWriter.Write( _bAllowWrap == null ? (short)-1 : (_bAllowWrap.Value ? (short)1 : (short)0) );
      binaryWriter.Write( _alAlignment == null ? -1 : (int)_alAlignment.Value );
      binaryWriter.Write( _bUseTextEditor == null ? (short)-1 : (_bUseTextEditor.Value ? (short)1 : (short)0) );
      binaryWriter.Write( _uintID );
    }

    #endregion Constructors/Descructors

    #region Properties

    /// <summary>
    /// Enforces single ownership: moving to another collection requires setting null first,
    /// otherwise ArgumentException is thrown; assigning the current collection again does nothing.
    /// </summary>
    internal ColumnCollection Parent
    {
      get {return _ccParent;}
      set
      {
        if(Equals( value, _ccParent ) == false)
        {
          if(value != null && _ccParent != null)
            throw (new ArgumentException( @"Column already in a collection." ));

          _ccParent = value;
          if(_ccParent == null)
            _nOrdinal = - 1;
        }
      }
    }

    /// <summary>
    /// The ID of the column
    /// </summary>
    public uint ID { get {return _uintID;} }
    /// <summary>
    /// The name of the column
    /// </summary>
    public string Name
    {
      get {return _strName;}
      set
      {
        // The incoming name is cleaned before comparison, so assigning "Price " over "Price" is a
        // no-op; a real rename is checked by the parent for editing and for the new name before it
        // is stored.
        value = CleanName( value, 0 );
        if(string.Compare( value, _strName, StringComparison.Ordinal ) != 0)
        {
          if(_ccParent != null)
          {
            _ccParent.CheckEdit();
            _ccParent.CheckName( this, value );
          }
          _strName = value;
          _FireChanged();
        }
      }
    }

    /// <summary>
    /// Type of column
    /// </summary>
    /// <remarks>Date, Time, DateTime, Number and Text</remarks>
    public StorageType ColumnType
    {
      get {return _storageType;}
      set
      {
        if(Equals( value, _storageType ) == false)
        {
          _CheckEdit();
          _SetType( value );
          // A format the new type rejects is cleared here; AutoConfigure is not run, unlike
          // UpdateType.
          if(_storageType.IsDisplayFormatValid( _strFormat ) == false)
            _strFormat = string.Empty;
          _FireChanged();
        }
      }
    }

    /// <summary>
    /// Type of the system this column represents
    /// </summary>
    public Type SystemType { get {return _typeSystem;} }

    /// <summary>
    /// Display format applied when outputting the column
    /// </summary>
    /// <remarks>Format types appropriate to the ColumnType</remarks>
    public string Format
    {
      get {return _strFormat;}
      set
      {
        // A format the current type rejects becomes empty before comparison, so an invalid format
        // clears any existing one.
        if(_storageType.IsDisplayFormatValid( value ) == false)
          value = String.Empty;
        if(Equals( value, _strFormat ) == false)
        {
          _CheckEdit();
          _strFormat = value;
          _FireChanged();
        }
      }
    }

    /// <summary>
    /// The text output if the data is empty
    /// </summary>
    public string NullText
    {
      get {return _strNullText;}
      set
      {
        if(Equals( value, _strNullText ) == false)
        {
          _CheckEdit();
          _strNullText = value;
          _FireChanged();
        }
      }
    }

    /// <summary>
    /// Marks the column as not editable
    /// </summary>
    public bool? ReadOnly
    {
      get {return _bReadOnly;}
      set
      {
        // Equals here is the static object.Equals, so setting null over null counts as no change
        // and fires nothing.
        if(Equals( value, _bReadOnly ) == false)
        {
          _CheckEdit();
          _bReadOnly = value;
          _FireChanged();
        }
      }
    }

    /// <summary>
    /// The current ordinal (column order) of the column
    /// </summary>
    public int Ordinal
    {
      get {return _nOrdinal;}
      internal set {_nOrdinal = value;}
    }

    /// <summary>
    /// The output width of the column
    /// </summary>
    public ILength OuputWidth
    {
      get {return _lenOutputWidth;}
      set
      {
        // Equality compares the incoming value with the stored one before any unit conversion.
        if(Equals( value, _lenOutputWidth ) == false)
        {
          _CheckEdit();
          // A width stored while the column is in a collection is converted to the collection's
          // units; without a parent a private clone is kept. A null value clears the width.
          if(_ccParent != null)
            _lenOutputWidth = LengthHelper.Convert( value, _ccParent.MeasureUnits );
          else
            _lenOutputWidth = (value != null) ? (ILength)value.Clone() : null;
          _FireChanged();
        }
      }
    }

    /// <summary>
    /// Automatic width, no explicit number set
    /// </summary>
    public bool AutoWidth { get {return _lenOutputWidth == null;} }

    /// <summary>
    /// Allow text wrap in the cell
    /// </summary>
    public bool? AllowWrap
    {
      get {return _bAllowWrap;}
      set
      {
        if(Equals( value, _bAllowWrap ) == false)
        {
          _CheckEdit();
          _bAllowWrap = value;
          _FireChanged();
        }
      }
    }

    public HAlignment? Alignment
    {
      get {return _alAlignment;}
      set
      {
        if(Equals( value, _alAlignment ) == false)
        {
          _CheckEdit();
          _alAlignment = value;
          _FireChanged();
        }
      }
    }

    public bool? UseTextEditor
    {
      get {return _bUseTextEditor;}
      set
      {
        if(Equals( value, _bUseTextEditor ) == false)
        {
          _CheckEdit();
          _bUseTextEditor = value;
          _FireChanged();
        }
      }
    }

    /// <summary>
    /// Null while free-standing; otherwise the parent's units, which OuputWidth and SetOutputWidth
    /// convert into.
    /// </summary>
    public IDistanceUnit MeasureUnits
    {
      get
      {
        if(_ccParent != null)
          return _ccParent.MeasureUnits;
        return null;
      }
    }

    public int ChangeCount
    {
      get {return _intChangeCount;}
      internal set {_intChangeCount = value;}
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Returns at the first difference found. Names are compared case-insensitively for structure,
    /// then case-sensitively for looks: "Amount" against "Total" gives Structure, "Amount" against
    /// "amount" gives Visual.
    /// </summary>
    internal Difference GetDifference( Column colComp )
    {
      // If the two columns are not the same structurally, return this
      if(string.Compare( _strName, colComp.Name, StringComparison.OrdinalIgnoreCase ) != 0)
        return Difference.Structure;
      if(_storageType != colComp.ColumnType)
        return Difference.Structure;

      if(string.Compare( _strName, colComp.Name, StringComparison.Ordinal ) != 0)
        return Difference.Visual;
      if(string.CompareOrdinal( _strFormat, colComp.Format ) != 0)
        return Difference.Visual;
      if(string.CompareOrdinal( _strNullText, colComp.NullText ) != 0)
        return Difference.Visual;
      if(_bReadOnly != colComp.ReadOnly)
        return Difference.Visual;
      if(_lenOutputWidth.EqualsUnit( colComp.OuputWidth ) == false)
        return Difference.Visual;
      if(AllowWrap != colComp.AllowWrap)
        return Difference.Visual;
      if(_alAlignment != colComp.Alignment)
        return Difference.Visual;
      if(UseTextEditor != colComp.UseTextEditor)
        return Difference.Visual;

      return Difference.None;
    }

    /// <summary>
    /// Like GetDifference, but ignores the name and accepts any IColumnDescriptor.
    /// </summary>
    internal Difference GetStructureDifference( IColumnDescriptor colComp )
    {
      if(_storageType != colComp.ColumnType)
        return Difference.Structure;

      if(string.CompareOrdinal( _strFormat, colComp.Format ) != 0)
        return Difference.Visual;
      if(string.CompareOrdinal( _strNullText, colComp.NullText ) != 0)
        return Difference.Visual;
      if(_bReadOnly != colComp.ReadOnly)
        return Difference.Visual;
      if(_lenOutputWidth.EqualsUnit( colComp.OuputWidth ) == false)
        return Difference.Visual;
      if(AllowWrap != colComp.AllowWrap)
        return Difference.Visual;
      if(_alAlignment != colComp.Alignment)
        return Difference.Visual;
      if(UseTextEditor != colComp.UseTextEditor)
        return Difference.Visual;

      return Difference.None;
    }

    /// <summary>
    /// Unlike the ColumnType setter, this leaves the format untouched and can rerun AutoConfigure
    /// with true.
    /// </summary>
    public void UpdateType( StorageType ctNew, bool bConfigure )
    {
      if(Equals( ctNew, _storageType ) == false)
      {
        _CheckEdit();
        _SetType( ctNew );
        if(bConfigure)
          this.AutoConfigure( true );
        _FireChanged();
      }
    }

    /// <summary>
    /// Rounds to four decimals in the stored unit, so 12.345678 gives 12.3457; null means automatic
    /// width.
    /// </summary>
    public double? GetOutputWidth()
    {
      if(_lenOutputWidth != null)
        return (Math.Round( _lenOutputWidth.Value, 4 ));
      else
        return (null);
    }

    /// <summary>
    /// Interprets the number in the parent's units; without a parent, or for null, the width is
    /// cleared. It bypasses _CheckEdit and _FireChanged, so ChangeCount is not advanced.
    /// </summary>
    public void SetOutputWidth( double? dblWidth )
    {
      if(_ccParent != null && dblWidth != null)
        _lenOutputWidth = LengthHelper.FromUnits( (double)dblWidth, _ccParent.MeasureUnits );
      else
        _lenOutputWidth = null;
    }

    /// <summary>
    /// Caps a pixel width by the column's own width converted to pixels and truncated: a width of
    /// 80.7 pixels and a check of 100 give 80; with automatic width the check comes back unchanged.
    /// </summary>
    public int CheckTrimWidth( int intWidthCheck )
    {
      if(_lenOutputWidth != null)
      {
        ILength lenWidthPixel = Length<Pixel>.FromLength( _lenOutputWidth );
        return Math.Min( intWidthCheck, (int)lenWidthPixel.Value );
      }
      return intWidthCheck;
    }

    /// <summary>
    /// False when free-standing; otherwise the parent's result.
    /// </summary>
    public bool MoveItemTo( int nPos )
    {
      return _ccParent != null && _ccParent.MoveTo( this, nPos );
    }

    public bool MoveItem( int nAmount )
    {
      return _ccParent != null && _ccParent.MoveItem( this, nAmount );
    }

    /// <summary>
    /// Removal is left to the parent; a free-standing column is unaffected.
    /// </summary>
    public void Delete()
    {
      if(_ccParent != null)
        _ccParent.Remove( this );
    }

    /// <summary>
    /// Converts only when the unit differs; automatic width stays null.
    /// </summary>
    internal void ChangeUnits( IDistanceUnit distanceUnit )
    {
      if(_lenOutputWidth != null && _lenOutputWidth.Unit != distanceUnit)
        _lenOutputWidth = LengthHelper.Convert( _lenOutputWidth, distanceUnit );
    }

    /// <summary>
    /// The limit is 256 minus intExtraSpace: with 6 reserved, a 300-character name keeps its first
    /// 250 characters after whitespace handling, and "Unit\tPrice\r\n" becomes "Unit Price".
    /// </summary>
    public static string CleanName( string strSource, int intExtraSpace )
    {
      // Replace nulls, tabs, carriage-returns, etc. with spaces (leading and trailing spaces are removed)
      strSource = s_reClean.Replace( strSource, " " ).Trim();
      if(strSource.Length <= c_intMaxNameLength - intExtraSpace)
        return (strSource);
      return (strSource.Substring( 0, c_intMaxNameLength - intExtraSpace ));
    }

    /// <summary>
    /// Returns a free-standing, auto-configured column.
    /// </summary>
    public static Column CreateTemplate( string strName, StorageType ctType )
    {
      return (new Column( strName, ctType ));
    }

    /// <summary>
    /// Several storage types share a CLR type: Date, Time and DateTime all map to DateTime, and
    /// Currency, Percent and Decimal to decimal.
    /// </summary>
    public static Type ColumnTypeToSystemType( StorageType ctType )
    {
      switch(ctType)
      {
        case StorageType.Text:
          return typeof (string);
        case StorageType.Date:
        case StorageType.Time:
        case StorageType.DateTime:
          return typeof (DateTime);
        case StorageType.Number:
          return typeof (long);
        case StorageType.Currency:
        case StorageType.Percent:
        case StorageType.Decimal:
          return typeof (decimal);
        case StorageType.Boolean:
          return typeof (bool);
      }

      // Unknown type, so return as normal text
      return typeof (string);
    }

    /// <summary>
    /// The reverse mapping is lossy: float, double and decimal all give Decimal, never Currency or
    /// Percent, and any unlisted type code falls back to Text.
    /// </summary>
    public static StorageType SystemTypeToColumnType( Type typeSystem )
    {
      switch(Type.GetTypeCode( typeSystem ))
      {
        case TypeCode.Boolean:
          return StorageType.Boolean;
        case TypeCode.DateTime:
          return StorageType.DateTime;
        case TypeCode.Single:
        case TypeCode.Double:
        case TypeCode.Decimal:
          return StorageType.Decimal;
        case TypeCode.Char:
        case TypeCode.String:
          return StorageType.Text;
        case TypeCode.SByte:
        case TypeCode.Byte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
          return (StorageType.Number);
      }
      return (StorageType.Text);
    }

    /// <summary>
    /// The parent is set before the attributes are applied because a width attribute is read in the
    /// parent's units; attributes apply in document order, so a repeated one overwrites the
    /// earlier, and AutoConfigure(false) runs only after all are set.
    /// </summary>
    internal static Column FromXML( ColumnCollection ccParent, XmlTextReader xmlRead )
    {
      Column colNew = new Column();
      colNew._ccParent = ccParent;
      for(bool bNext = xmlRead.MoveToFirstAttribute(); bNext; bNext = xmlRead.MoveToNextAttribute())
        colNew._SetNamedValue( ccParent, xmlRead.Name, xmlRead.Value, false );

      colNew.AutoConfigure( false );
      return (colNew);
    }

    /// <summary>
    /// Only non-default settings are written: read-only appears only when true, so false and unset
    /// both read back as unset, and the width is written as a bare invariant-culture number without
    /// its unit.
    /// </summary>
    internal static void ToXML( Column colSource, XmlTextWriter twOut )
    {
      twOut.WriteStartElement( "column" );
      twOut.WriteAttributeString( "name", colSource.Name );
      twOut.WriteAttributeString( "type", colSource.ColumnType.ToString() );
      if(colSource.Format.Length > 0)
        twOut.WriteAttributeString( "format", colSource.Format );
      if(colSource.NullText.Length > 0)
        twOut.WriteAttributeString( "nulltext", colSource.NullText );
      if(colSource.ReadOnly ?? false)
        twOut.WriteAttributeString( "readonly", "true" );

      if(colSource.OuputWidth != null)
        twOut.WriteAttributeString( "width",
          colSource.OuputWidth.Value.ToString( CultureInfo.InvariantCulture ) );
      if(colSource.AllowWrap != null)
        twOut.WriteAttributeString( "allowwrap", colSource.AllowWrap.Value ? "true" : "false" );
      if(colSource.Alignment != null)
        twOut.WriteAttributeString( "alignment", colSource.Alignment.ToString() );
      if(colSource.UseTextEditor != null)
        twOut.WriteAttributeString( "usetexteditor", colSource.UseTextEditor.Value ? "true" : "false" );

      twOut.WriteEndElement();
    }

    /// <summary>
    /// The lock serializes increments across threads; the post-increment hands out the current
    /// value, so the first ID is 0.
    /// </summary>
    internal static uint NextID()
    {
      lock (typeof (Column))
      {
        return s_uintColumnID++;
      }
    }

    /// <summary>
    /// A free-standing column needs no permission; otherwise the collection's CheckEdit decides.
    /// </summary>
    private void _CheckEdit()
    {
      if(_ccParent == null)
        return;
      _ccParent.CheckEdit();
    }

    /// <summary>
    /// The count rises even without a parent; a parent is told the column's ordinal.
    /// </summary>
    private void _FireChanged()
    {
      ++_intChangeCount;
      if(_ccParent == null)
        return;
      _ccParent.FireChanged( _nOrdinal );
    }

    /// <summary>
    /// Attribute names are matched lower-cased, with "title" accepted as "name" and a type of
    /// "string" read as Text. Only ArgumentException is absorbed when bThrow is false, such as an
    /// unknown type or alignment from Enum.Parse; FormatException from an unknown attribute or a
    /// bad bool or number still propagates.
    /// </summary>
    private void _SetNamedValue( ColumnCollection ccParent, string strName, string strValue, bool bThrow )
    {
      try
      {
        switch(strName.ToLower())
        {
          case "name":
          case "title":
            _strName = CleanName( strValue, 0 );
            break;
          case "type":
            strValue = string.Compare( "string", strValue, StringComparison.OrdinalIgnoreCase ) == 0 ? "text" : strValue;
            _SetType( (StorageType)Enum.Parse( typeof (StorageType), strValue, true ) );
            break;
          case "format":
            _strFormat = strValue;
            break;
          case "nulltext":
            _strNullText = strValue;
            break;
          case "readonly":
            _bReadOnly = bool.Parse( strValue );
            break;
          case "width":
            _lenOutputWidth = LengthHelper.FromUnits( double.Parse( strValue, CultureInfo.InvariantCulture ),
              ccParent.MeasureUnits );
            break;
          case "allowwrap":
            _bAllowWrap = bool.Parse( strValue );
            break;
          case "alignment":
            _alAlignment = (HAlignment)Enum.Parse( typeof (HAlignment), strValue, true );
            break;
          case "usetexteditor":
            _bUseTextEditor = bool.Parse( strValue );
            break;
          default:
            throw (new FormatException( @"The parameter '" + strName + @"' is unknown." ));
        }
      }
      catch(ArgumentException)
      {
        if(bThrow)
          throw;
      }
    }

    /// <summary>
    /// Keeps SystemType in step with the storage type; every type change after construction goes
    /// through one of these two overloads.
    /// </summary>
    private void _SetType( StorageType ctType )
    {
      _storageType = ctType;
      _typeSystem = ColumnTypeToSystemType( _storageType );
    }

    /// <summary>
    /// Round-trips through the storage type, so typeof(uint) yields Number and a SystemType of
    /// long.
    /// </summary>
    private void _SetType( Type typeSystem )
    {
      _storageType = SystemTypeToColumnType( typeSystem );
      _typeSystem = ColumnTypeToSystemType( _storageType );
    }

    #endregion Methods

    #region Overridden methods

    public override string ToString()
    {
      return (Name);
    }

    /// <summary>
    /// Delegates to CompareTo: a column equals another column with the same ID, and also a string
    /// matching its name case-insensitively.
    /// </summary>
    public override bool Equals( object obj )
    {
      return (CompareTo( obj ) == 0);
    }

    public override int GetHashCode()
    {
      // The hash is the ID, consistent with column-to-column equality.
      return ((int)_uintID);
    }

    #endregion Overridden methods

    #region IComparable Members

    public int CompareTo( object obj )
    {
      // If object being compared is a column, compare ID
      if(obj is Column colComp)
        return (int)(_uintID - colComp._uintID);

      // If object being compared is a string, compare name (case independant)
      if(obj is string strCompareName)
        return (string.Compare( _strName, strCompareName, StringComparison.OrdinalIgnoreCase ));

      // Any other object, including null, gets -1, which also makes Equals false.
      return (- 1);
    }

    #endregion IComparable Members
  }
}
