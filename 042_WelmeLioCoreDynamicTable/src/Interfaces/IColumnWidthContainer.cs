/*
 * Column width store with minimum and maximum limits; GetWidth is nullable and SetWidth returns a
 * bool.
 */
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  public interface IColumnWidthContainer
  {
    int MinColumnWidth { get; set; }
    int MaxColumnWidth { get; set; }
    int? GetWidth(Column columnIndex);
    bool SetWidth(Column columnIndex, int intWidth);
  }
}
