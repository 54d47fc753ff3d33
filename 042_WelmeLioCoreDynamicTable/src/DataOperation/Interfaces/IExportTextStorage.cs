/*
 * Supplies the TextWriter an export writes to, opened and closed around one cell source.
 */
using System.IO;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.DataOperation.Interfaces
{
  public interface IExportTextStorage
  {
    TextWriter Output { get;}
    void OutputOpen(ICellSource cellSource);
    void OutputClose(ICellSource cellSource, bool bSucessful);
  }
}
