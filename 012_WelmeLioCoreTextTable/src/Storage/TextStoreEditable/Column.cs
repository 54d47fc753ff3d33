#region Using

using System;
using System.IO;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.Shared.Constants;
using WelmeLio.Core.TextTable.Storage.Shared.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

#endregion

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable;

/// <summary>
///     A column in a table definition.
/// </summary>
[Serializable]
public sealed class Column : IColumnEx, IIdenifiable<uint>, IDatum, IComparable, ICloneable {
    [NonSerialized] private ColumnCollection _ccParent;

    private TextType _textType;

    private readonly uint _uintID;

    [NonSerialized] private Type _typeSystem;

    private string _strName = string.Empty;

    private int _nOrdinal = -1;

    [NonSerialized] private int _intChangeCount;

    internal Column(ColumnCollection ccParent, string strName, TextType ctType) {
        _ccParent = ccParent;
        _uintID = _ccParent.IDFactory.NextColumnID();
        _strName = ColumnHelper.CleanNameSpace(strName);
        _SetType(ctType);
    }

    internal Column(ColumnCollection ccParent, string strName, Type typeSystem) {
        _ccParent = ccParent;
        _uintID = _ccParent.IDFactory.NextColumnID();
        _strName = ColumnHelper.CleanNameSpace(strName);
        _SetType(typeSystem);
    }

    /// <summary>
    /// The chained constructor runs first and copies every field, including a fresh ID; only the
    /// name is then replaced.
    /// </summary>
    internal Column(ColumnCollection ccParent, string strName, Column colCopy)
        : this(ccParent, colCopy, true) {
        _strName = ColumnHelper.CleanNameSpace(strName);
    }

    internal Column(ColumnCollection ccParent, Column colCopy, bool newID) {
        _ccParent = ccParent;
        _uintID = newID ? _ccParent.IDFactory.NextColumnID() : colCopy._uintID;
        _strName = colCopy._strName;
        _textType = colCopy._textType;
        _nOrdinal = colCopy._nOrdinal;
        // The change count is carried over so a copy keeps the source's edit history.
        _intChangeCount = colCopy._intChangeCount;
        _typeSystem = ColumnTypeToSystemType(_textType);
    }

    internal Column(ColumnCollection ccParent, IColumnEx colCopy, bool newID) {
        _ccParent = ccParent;
        _uintID = newID ? _ccParent.IDFactory.NextColumnID() : colCopy.ID;
        _strName = colCopy.Name;
        // Seeded with Text so that a StorageType the DataType setter has no case for ends as Text;
        // the setter then replaces it for every mapped storage type.
        _textType = TextType.Text;
        _nOrdinal = colCopy.Ordinal;
        _intChangeCount = 0;
        DataType = colCopy.DataType;
        // Computed after DataType is applied, since the DataType setter changes _textType but not
        // _typeSystem.
        _typeSystem = ColumnTypeToSystemType(_textType);
    }

    /// <summary>
    /// The read order must match WriteBinary: name, then type as Int32, then ID. The stored ID is
    /// passed through idMap so loaded IDs fit the receiving collection. The ordinal is not stored
    /// and stays -1 until set.
    /// </summary>
    internal Column(ColumnCollection ccParent, BinaryReader binaryReader, IIDMap idMap) {
        _ccParent = ccParent;
        _strName = binaryReader.ReadString();
        _textType = (TextType)binaryReader.ReadInt32();
        _uintID = idMap.MapColumnID(binaryReader.ReadUInt32());
        _typeSystem = ColumnTypeToSystemType(_textType);
    }

    /// <summary>
    /// Writes only name, type and ID. Ordinal and ChangeCount are not persisted.
    /// </summary>
    public void WriteBinary(BinaryWriter binaryWriter) {
        binaryWriter.Write(_strName);
        binaryWriter.Write((int)_textType);
        binaryWriter.Write(_uintID);
    }

    internal ColumnCollection Parent {
        get => _ccParent;
        set {
            if (!Equals(value, _ccParent)) {
                // Only null may be assigned; any other collection that differs from the current
                // one throws. Moving a column to another collection needs one of the copy
                // constructors instead.
                _ccParent = value != null
                    ? throw new ArgumentException("Only use this to reset.")
                    : value;

                // A detached column has no position, so the ordinal goes back to -1.
                if (_ccParent == null) {
                    _nOrdinal = -1;
                }
            }
        }
    }

    #region IIdenifiable<uint> Members

    /// <summary>
    ///     Gets the unique ID of the column.
    /// </summary>
    public uint ID => _uintID;

    #endregion

    #region IDatum Members

    /// <summary>
    ///     Gets and sets the name of the column. Cannot be null.
    /// </summary>
    public string Name {
        get => _strName;
        set {
            value = ColumnHelper.CleanNameSpace(value);
            // A name that equals the current one after cleaning is ignored, so no edit check or
            // change is raised.
            if (string.Compare(value, _strName, StringComparison.CurrentCulture) == 0) {
                return;
            }

            // CheckEdit runs before the field is written so a refused edit leaves the name
            // unchanged.
            _ccParent?.CheckEdit();
            _strName = value;
            _FireChanged();
        }
    }

    /// <summary>
    ///     Gets a displayable name of the column.
    /// </summary>
    /// <remarks>
    ///     A column with an empty name is displayable, it may have a
    ///     display name of {Column 1} for example. That may not be the
    ///     display name that is presented to the user. The DisplayName is
    ///     only provided to ensure they consistency of display names
    ///     within a text table.
    /// </remarks>
    public string DisplayName {
        get {
            if (!string.IsNullOrEmpty(_strName)) {
                return _strName;
            }

            // An empty name falls back to a display name the collection generates; a detached
            // column yields an empty string.
            return _ccParent != null ? _ccParent.ColumnDisplayName(this) : string.Empty;
        }
    }

    #endregion

    /// <summary>
    ///     Gets and sets the data type of the column.
    /// </summary>
    public TextType ColumnType {
        get => _textType;
        set {
            // The setter and UpdateType share one path: check that editing is allowed, change the
            // type, then count and announce the change.
            if (!Equals(value, _textType)) {
                _CheckEdit();
                _SetType(value);
                _FireChanged();
            }
        }
    }

    #region IColumn Members

    /// <summary>
    ///     Gets and sets the type of data in the column.
    /// </summary>
    public StorageType DataType {
        get {
            switch (_textType) {
                case TextType.Text: return StorageType.Text;
                case TextType.Date: return StorageType.Date;
                case TextType.Time: return StorageType.Time;
                case TextType.DateTime: return StorageType.DateTime;
                case TextType.Number: return StorageType.Integer;
                case TextType.Decimal: return StorageType.Decimal;
                case TextType.Boolean: return StorageType.Boolean;
            }

            return StorageType.Text;
        }

        // Several storage types collapse into one text type, so a round trip is lossy: Binary and
        // UniqueIdentifier read back as Text, DateTimeOffset as DateTime, TimeStamp as Number,
        // Float as Decimal. This setter skips CheckEdit and does not raise a change or bump
        // ChangeCount.
        set {
            switch (value) {
                case StorageType.Text:
                case StorageType.Binary:
                case StorageType.UniqueIdentifier:
                    _textType = TextType.Text;
                    break;
                case StorageType.Date:
                    _textType = TextType.Date;
                    break;
                case StorageType.Time:
                    _textType = TextType.Time;
                    break;
                case StorageType.DateTime:
                case StorageType.DateTimeOffset:
                    _textType = TextType.DateTime;
                    break;
                case StorageType.Integer:
                case StorageType.TimeStamp:
                    _textType = TextType.Number;
                    break;
                case StorageType.Float:
                case StorageType.Decimal:
                    _textType = TextType.Decimal;
                    break;
                case StorageType.Boolean:
                    _textType = TextType.Boolean;
                    break;
            }
        }
    }

    /// <summary>
    ///     Gets and sets the maximum size of the data in the column.
    /// </summary>
    public int? DataSize {
        get {
            switch (_textType) {
                case TextType.Text:
                case TextType.Date:
                case TextType.Time:
                    return null;
                case TextType.DateTime:
                    // These sizes and scales are fixed per type; the setter ignores any value
                    // assigned.
                    return 1;
                case TextType.Number:
                    return 64;
                case TextType.Decimal:
                    return 32;
                case TextType.Boolean:
                    return null;
            }

            return null;
        }
        set { }
    }

    /// <summary>
    ///     Gets and sets the scale of the data in the column.
    /// </summary>
    public int? DataScale {
        get {
            switch (_textType) {
                case TextType.Text:
                    return 1;
                case TextType.Date:
                case TextType.Time:
                    return null;
                case TextType.DateTime:
                    return null;
                case TextType.Number:
                    return null;
                case TextType.Decimal:
                    return 10;
                case TextType.Boolean:
                    return null;
            }

            return null;
        }
        set { }
    }

    /// <summary>
    ///     Gets and sets whether the column allows an empty value.
    /// </summary>
    public bool AllowEmpty {
        // Every column accepts empty values and none is a key; assignments are ignored.
        get => true;
        set { }
    }

    /// <summary>
    ///     Gets and sets whether the column is a key in the table.
    /// </summary>
    public bool Key {
        get => false;
        set { }
    }

    /// <summary>
    ///     Gets and sets the suggested system data type to use for the data in the column.
    /// </summary>
    public Type SystemType => _typeSystem;

    #endregion

    /// <summary>
    ///     Gets and sets the relative position of the column.
    /// </summary>
    public int Ordinal {
        get => _nOrdinal;
        internal set => _nOrdinal = value;
    }

    /// <summary>
    ///     Gets and sets an internal value that changes when the column
    ///     is changed.
    /// </summary>
    public int ChangeCount {
        get => _intChangeCount;
        internal set => _intChangeCount = value;
    }

    /// <summary>
    ///     Updates the column with new data type.
    /// </summary>
    /// <param name="ctNew">
    ///     The new data type.
    /// </param>
    public void UpdateType(TextType ctNew) {
        if (Equals(ctNew, _textType)) {
            return;
        }

        _CheckEdit();
        _SetType(ctNew);
        _FireChanged();
    }

    /// <summary>
    ///     Moves this column to an ordinal position.
    /// </summary>
    /// <param name="nPos">
    ///     The new ordinal position of this column.
    /// </param>
    /// <returns>
    ///     True if this column was moved, false otherwise.
    /// </returns>
    public bool MoveItemTo(int nPos) {
        // A detached column cannot move and reports false.
        return _ccParent != null && _ccParent.MoveTo(this, nPos);
    }

    /// <summary>
    ///     Moves this column forward or backwards in ordinal position.
    /// </summary>
    /// <param name="nAmount">
    ///     The number of ordinal positions to move this column.
    /// </param>
    /// <returns>
    ///     True if this column was moved, false otherwise.
    /// </returns>
    public bool MoveItem(int nAmount) {
        return _ccParent != null && _ccParent.MoveOffset(this, nAmount);
    }

    /// <summary>
    ///     Deletes this column from the table.
    /// </summary>
    public void Delete() {
        _ccParent?.Remove(this);
    }

    public override string ToString() {
        return Name;
    }

    #region IComparable Members

    /// <summary>
    /// Two columns are equal when they share an ID, whatever their names or types, so a clone made
    /// with the same ID equals its source.
    /// </summary>
    public override bool Equals(object obj) {
        return 0 == CompareTo(obj);
    }

    /// <summary>
    /// Matches Equals, which compares only the ID; IDs above int.MaxValue wrap to negative hash
    /// codes.
    /// </summary>
    public override int GetHashCode() {
        return (int)_uintID;
    }

    public int CompareTo(object obj) {
        var c = obj as Column;
        // The uint difference wraps before the cast, so only the zero result, used by Equals, is
        // meaningful. For IDs 1 and 3 the result is (int)(1u - 3u) = -2, but IDs 0 and 0x80000000
        // give int.MinValue either way round, so the sign is not a reliable order.
        return c == null ? -1 : (int)(_uintID - c._uintID);
    }

    #endregion

    #region ICloneable Members

    public object Clone() {
        // The clone keeps this column's ID, so it compares equal to this column.
        return new Column(_ccParent, this, false);
    }

    #endregion

    #region Column Update

    internal void UpdateColumn(IColumnEx colSource) {
        _strName = colSource.Name;
        // The DataType setter below leaves _textType unchanged for a StorageType it has no case
        // for, so Text is set first as the fallback. _typeSystem is then computed from the result.
        _textType = TextType.Text;
        _nOrdinal = colSource.Ordinal;
        DataType = colSource.DataType;
        _typeSystem = ColumnTypeToSystemType(_textType);
        _intChangeCount++;
    }

    /// <summary>
    /// Unlike the IColumnEx overload, this leaves Ordinal untouched and copies the system type
    /// directly.
    /// </summary>
    internal void UpdateColumn(Column colSource) {
        _strName = colSource._strName;
        _textType = colSource._textType;
        _typeSystem = colSource._typeSystem;
        _intChangeCount++;
    }

    internal bool IsDifferent(Column colComp) {
        // The ordinal is not compared, so a moved column alone does not count as different.
        return 0 != string.Compare(_strName, colComp.Name, StringComparison.CurrentCulture) ||
               _textType != colComp.ColumnType;
    }

    #endregion

    #region Creating Items

    /// <summary>
    ///     Creates a new column to be used in the collection.
    /// </summary>
    /// <param name="ccParent">
    ///     The column collection new column will be in.
    /// </param>
    /// <param name="strName">
    ///     The name of the new column.
    /// </param>
    /// <param name="ctType">
    ///     The text table data type of the new column.
    /// </param>
    /// <returns>
    ///     A new column that has not been added to the table.
    /// </returns>
    /// <remarks>
    ///     This seems pointless since it just calls the constructor.
    ///     However, it is used from ColumnCollection.Create(...), so
    ///     that the collection may override how the column is created.
    /// </remarks>
    public static Column CreateTemplate(ColumnCollection ccParent, string strName, TextType ctType) {
        return new Column(ccParent, strName, ctType);
    }

    #endregion

    /// <summary>
    ///     Converts a text data type to a system data type.
    /// </summary>
    /// <param name="textType">
    ///     The text data type.
    /// </param>
    /// <returns>
    ///     The equivalant system data type.
    /// </returns>
    public static Type ColumnTypeToSystemType(TextType textType) {
        switch (textType) {
            case TextType.Text: return typeof(string);
            // Time, Date and DateTime all map to DateTime, so converting back through
            // SystemTypeToColumnType gives DateTime for each of them.
            case TextType.Time:
            case TextType.Date:
            case TextType.DateTime: return typeof(DateTime);
            case TextType.Number: return typeof(long);
            case TextType.Decimal: return typeof(decimal);
            case TextType.Boolean: return typeof(bool);
        }

        return typeof(string);
    }

    /// <summary>
    ///     Converts a system data type to a text data type.
    /// </summary>
    /// <param name="typeSystem">
    ///     The system data type.
    /// </param>
    /// <returns>
    ///     The equivalant text data type.
    /// </returns>
    public static TextType SystemTypeToColumnType(Type typeSystem) {
        // Types with no listed code, such as Guid, Object or DBNull, and a null type (whose code
        // is Empty) all become Text.
        switch (Type.GetTypeCode(typeSystem)) {
            case TypeCode.Boolean: return TextType.Boolean;
            case TypeCode.DateTime: return TextType.DateTime;
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal: return TextType.Decimal;
            case TypeCode.Char:
            case TypeCode.String: return TextType.Text;
            case TypeCode.Byte:
            case TypeCode.SByte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64: return TextType.Number;
        }

        return TextType.Text;
    }

    private void _CheckEdit() {
        _ccParent?.CheckEdit();
    }

    private void _FireChanged() {
        // The count rises before the collection is told, so listeners see the new value. The
        // ordinal identifies the changed column and is -1 when the column is detached.
        _intChangeCount++;
        _ccParent?.FireChanged(_nOrdinal);
    }

    private void _SetType(TextType textType) {
        _textType = textType;
        _typeSystem = ColumnTypeToSystemType(_textType);
    }

    /// <summary>
    /// _typeSystem is rebuilt from the mapped text type, so an int input is stored as long and a
    /// float as decimal.
    /// </summary>
    private void _SetType(Type typeSystem) {
        _textType = SystemTypeToColumnType(typeSystem);
        _typeSystem = ColumnTypeToSystemType(_textType);
    }
}
