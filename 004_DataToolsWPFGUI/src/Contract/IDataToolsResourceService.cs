/*
 * Service that gives out the shared background processor, the job manager, the data profiles and
 * the tool default values, and can reload settings and defaults.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.FormatList;
using DataTools.WPFGUI.Model;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;

namespace DataTools.WPFGUI.Contract
{
  public interface IDataToolsResourceService : IService
  {
    Background SharedProcessor { get; }
    JobExecuteManager JobProcessor  { get; }
    DataProfileCollection DataProfiles { get; }
    ToolDefaultValues DefaultValues { get; }
    void RefreshSettings();
    void RefreshDefaultValues();
  }
}
