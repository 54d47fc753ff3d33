using System;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.ReportSource.ColumnFormat
{
  /// <summary>
  /// Provides a central point for .Net formating of values. 
  /// This is expanded to handle Meausrement and custom storage types.
  /// </summary>
  internal interface IColumnFormat
  {
    /// <summary>
    /// The .NET type of stored values for this storage type.
    /// </summary>
    Type SystemType { get;}
    Column.StorageType ColumnType { get;}

    string DefaultFormat { get;}

    string DefaultNullText { get;}

    /// <summary>
    /// Parse throws on bad text, while TryParse returns false instead; the Convert pair follows the
    /// same rule.
    /// </summary>
    object Parse(string strValue);
    bool TryParse(String strValue, out Object objResult);
    /// <summary>
    /// Storage, display and edit formatting can differ for the same value.
    /// </summary>
    string FormatStorage(object objValue);
    string FormatDisplay(object objValue);
    string FormatEdit(object objValue);
    object Convert(object objSource);
    bool TryConvert(object objSource, out object objResult);
    object ConvertTo(Type typeDest, object objSource);
    /// <summary>
    /// Tells whether a value counts as empty for this storage type.
    /// </summary>
    bool IsEmpty(object objValue);
    bool Random();
  }
}
