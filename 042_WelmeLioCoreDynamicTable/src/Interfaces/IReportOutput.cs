/*
 * Produces a report under the given background IMonitor.
 */
using WelmeLio.Core.Architecture.Threading.Background;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  public interface IReportOutput
  { 
    void OutputReport(IMonitor jobExecute);
  }
}
