/*
 * Pulls a header of columns from a template column, then rows as lists of strings, then closes.
 */
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  public interface IDataSource
  {
    ColumnCollection FetchHeader(Column colNewTemplate); 
    List<string> FetchNext(); 
    void Close();
  }
}
