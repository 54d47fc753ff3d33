/*
 * Holds the application-wide objects that the windows share through the resource service
 * interface: a background processor, a job manager, the data profile list and the default values.
 * The processors and profiles are built on their first read. The defaults object lives as long as
 * the service, and only its fields are refilled. The application scope callbacks drive the
 * lifecycle: the start callback fills the defaults from settings, and the close callback disposes
 * both processors.
 */
using System;
using System.Threading;
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.Helper;
using DataTools.WPFGUI.Contract;
using DataTools.WPFGUI.Model;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.TextFile;

namespace DataTools.WPFGUI.Services
{
  /// <summary>
  /// Application-wide processors, data profiles and default values; each is made on first read
  /// and kept until the application closes.
  /// </summary>
  public class DataToolsResourceService : IDataToolsResourceService, IScopeApplication
  {
    private Background _backgroundProcessor;
    private JobExecuteManager _jobExecuteManager;
    private DataProfileCollection _dataProfiles;
    /// <summary>
    /// This object is created with the service and never replaced, so any reference a caller keeps
    /// sees every later refresh.
    /// </summary>
    private readonly ToolDefaultValues _defaultValues = new ToolDefaultValues();

    /// <summary>
    /// The worker count is the processor count but never below four. For example, 2 cores give
    /// Max(4, 2) = 4, and 8 cores give 8.
    /// </summary>
    public Background SharedProcessor => _backgroundProcessor ?? (_backgroundProcessor = Background.CreatePrivate(ThreadPriority.Normal, Math.Max(4, Environment.ProcessorCount)));

    public JobExecuteManager JobProcessor => _jobExecuteManager ?? (_jobExecuteManager = new JobExecuteManager());

    public DataProfileCollection DataProfiles
    {
      get
      {
        if (_dataProfiles == null)
        {
          // The profiles are loaded with the environment service, located from the current
          // application zone.
          _dataProfiles = DataProfileHelperLocal.LoadProfiles(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>());
        }
        return _dataProfiles;
      }
    }

    public ToolDefaultValues DefaultValues => _defaultValues;

    /// <summary>
    /// Profiles are read again on next use.
    /// </summary>
    public void RefreshSettings()
    {
      _dataProfiles = null;
      RefreshDefaultValues();
    }

    /// <summary>
    /// The same settings keys as the other data tools (spelled "Seperator").
    /// </summary>
    public void RefreshDefaultValues()
    {
      IAppFacilitiesService svcFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
      // The second argument of each GetValue is the fallback: UTF-8 encoding, CRNL for both
      // separators, no extra line, and a cell size of 128.
      _defaultValues.Encoding = svcFacilities.AppSettings.GetValue("Defaults/Encoding", TextFileEncoding.EncodingSupported.UTF8);
      _defaultValues.CellSeparator = svcFacilities.AppSettings.GetValue("Defaults/CellSeperator", LineBreak.Format.CRNL);
      _defaultValues.LineSeparator = svcFacilities.AppSettings.GetValue("Defaults/LineSeperator", LineBreak.Format.CRNL);
      _defaultValues.AppendExtraLine = svcFacilities.AppSettings.GetValue("Defaults/AppendExtraLine", false);
      // The cell size is read from the user settings; the other four values come from the
      // application settings.
      _defaultValues.MaxCellSize = svcFacilities.UserSettings.GetValue("File/MaxCellSize", 128);
    }

    void IScopeApplication.InitialiseApplication()
    {
    }

    void IScopeApplication.StartApplication()
    {
      RefreshDefaultValues();
    }

    void IScopeApplication.CloseApplication(Exception expError)
    {
      // Setting the fields to null after disposing means a read after close creates fresh
      // instances instead of returning disposed ones.
      _jobExecuteManager?.Dispose();
      _jobExecuteManager = null;
      _backgroundProcessor?.Dispose();
      _backgroundProcessor = null;
    }
  }
}
