/*
 * Holds the application-wide shared resources: a background worker pool, the job manager, data
 * profiles, the open-cleaner cache, default job values and three recent-file lists. Most members
 * are created on first property access rather than at start-up. The profiles and each recent-file
 * list write themselves back to settings whenever their collection changes. Default values are
 * read from settings when the application starts, and list size limits can be reapplied with
 * RefreshSettings. The IScopeApplication methods tie these steps to the application's start and
 * close.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.Helper;
using DataApp.Shared.WPFGUI.Model;
using DataStream.WPFGUI.Contract;
using DataStream.WPFGUI.Model;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Indexed;
using WelmeLio.Core.WPFGUI.FileCollection;
using WelmeLio.Core.WPFGUI.SettingsSpecialised;
using System;
using System.Collections.Specialized;
using System.Threading;

namespace DataStream.WPFGUI.Services
{
    public class DataStreamResourceService : IDataStreamResourceService, IScopeApplication
    {
        private DataProfileCollection _dataProfiles;
        private OpenCleanerCache _openCleanerCache;
        private MRUFileCollection _mruFilesLocation;
        private MRUFileCollection _mruFilesJob;
        private MRUFileCollection _mruFilesCleaner;
        private readonly JobRuleDefaultValues _defaultValues = new JobRuleDefaultValues();
        private Background _backgroundProcessor;
        private JobExecuteManager _jobExecuteManager;
        private const string MRU_LOCATION_SETTING_NAME = "MRUListLocation";
        private const string MRU_JOB_SETTING_NAME = "MRUListJob";
        private const string MRU_CLEANER_SETTING_NAME = "MRUListCleaner";


        #region " Properties "
        /// <summary>
        /// Created on first use with at least four threads: 2 processors give 4 threads, 8
        /// processors give 8.
        /// </summary>
        public Background SharedProcessor
        {
            get
            {
                if (_backgroundProcessor == null)
                {
                    int intThreadCount = Math.Max(4, Environment.ProcessorCount);
                    _backgroundProcessor = Background.CreatePrivate(ThreadPriority.Highest, intThreadCount);
                }
                return _backgroundProcessor;
            }
        }
        public JobExecuteManager JobProcessor
        {
            get
            {
                if (_jobExecuteManager == null)
                {
                    _jobExecuteManager = new JobExecuteManager();
                }
                return _jobExecuteManager;
            }
        }
        /// <summary>
        /// Profiles are loaded from the application environment on first access. After that, every
        /// collection change saves the whole collection back.
        /// </summary>
        public DataProfileCollection DataProfiles
        {
            get
            {
                // Load Profile
                if (_dataProfiles == null)
                {
                    IAppEnvironmentService svcAppEnvironment = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
                    _dataProfiles = DataProfileHelperLocal.LoadProfiles(svcAppEnvironment);
                    _dataProfiles.CollectionChanged += _dataProfiles_CollectionChanged;
                }
                return _dataProfiles;
            }
        }
        /// <summary>
        /// The same instance is kept for the service's life. RefreshDefaultValues updates its
        /// members in place, so callers holding this reference see the new values.
        /// </summary>
        public JobRuleDefaultValues DefaultValues
        {
            get { return _defaultValues; }
        }
        public OpenCleanerCache OpenCleanerCache
        {
            get
            {
                if (_openCleanerCache == null)
                {
                    _openCleanerCache = new OpenCleanerCache();
                }
                return _openCleanerCache;
            }
        }
        /// <summary>
        /// Capacity comes from the user setting File/MaxRecentFiles, defaulting to 10. Stored
        /// entries are read before the change handler is attached, so loading does not trigger a
        /// write back. The job and cleaner lists below follow the same pattern under their own
        /// setting names.
        /// </summary>
        public MRUFileCollection MRUFilesLocation
        {
            get
            {
                if (_mruFilesLocation == null)
                {
                    var svcFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
                    int intMax = svcFacilities.UserSettings.GetValue("File/MaxRecentFiles", 10);
                    _mruFilesLocation = new MRUFileCollection(intMax);

                    General.FileListRead(svcFacilities.UserSettings, MRU_LOCATION_SETTING_NAME, _mruFilesLocation);
                    _mruFilesLocation.CollectionChanged += _mruFilesLocation_CollectionChanged;
                }
                return _mruFilesLocation;
            }
        }
        public MRUFileCollection MRUFilesJob
        {
            get
            {
                if (_mruFilesJob == null)
                {
                    var svcFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
                    int intMax = svcFacilities.UserSettings.GetValue("File/MaxRecentFiles", 10);
                    _mruFilesJob = new MRUFileCollection(intMax);

                    General.FileListRead(svcFacilities.UserSettings, MRU_JOB_SETTING_NAME, _mruFilesJob);
                    _mruFilesJob.CollectionChanged += _mruFilesJob_CollectionChanged;
                }
                return _mruFilesJob;
            }
        }
        public MRUFileCollection MRUFilesCleaner
        {
            get
            {
                if (_mruFilesCleaner == null)
                {
                    var svcFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
                    int intMax = svcFacilities.UserSettings.GetValue("File/MaxRecentFiles", 10);
                    _mruFilesCleaner = new MRUFileCollection(intMax);

                    General.FileListRead(svcFacilities.UserSettings, MRU_CLEANER_SETTING_NAME, _mruFilesCleaner);
                    _mruFilesCleaner.CollectionChanged += _mruFilesCleaner_CollectionChanged;
                }
                return _mruFilesCleaner;
            }
        }
        #endregion
        #region " Methods "
        /// <summary>
        /// Applies a changed File/MaxRecentFiles value to lists that already exist. A list not yet
        /// created reads the value itself when first accessed.
        /// </summary>
        public void RefreshSettings()
        {
            var svcFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
            int intMax = svcFacilities.UserSettings.GetValue("File/MaxRecentFiles", 10);

            if (_mruFilesCleaner != null)
            {
                _mruFilesCleaner.SizeLimit = intMax;
            }
            if (_mruFilesJob != null)
            {
                _mruFilesJob.SizeLimit = intMax;
            }
            if (_mruFilesLocation != null)
            {
                _mruFilesLocation.SizeLimit = intMax;
            }
        }
        /// <summary>
        /// Encoding, separators and the extra-line flag come from application settings, while
        /// MaxCellSize comes from user settings. Each value has a fallback default when unset.
        /// </summary>
        public void RefreshDefaultValues()
        {
            IAppFacilitiesService svcFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
            _defaultValues.Encoding = svcFacilities.AppSettings.GetValue("Defaults/Encoding", WelmeLio.Core.Text.TextFile.TextFileEncoding.EncodingSupported.UTF8);
            _defaultValues.CellSeparator = svcFacilities.AppSettings.GetValue("Defaults/CellSeperator", WelmeLio.Core.Text.Extensions.LineBreak.Format.CRNL);
            _defaultValues.LineSeparator = svcFacilities.AppSettings.GetValue("Defaults/LineSeperator", WelmeLio.Core.Text.Extensions.LineBreak.Format.CRNL);
            _defaultValues.AppendExtraLine = svcFacilities.AppSettings.GetValue("Defaults/AppendExtraLine", false);
            _defaultValues.MaxCellSize = svcFacilities.UserSettings.GetValue("File/MaxCellSize", 128);
    }
        #endregion
        #region " IScopeApplication "

        void IScopeApplication.InitialiseApplication()
        {
        }

        /// <summary>
        /// Default values are loaded here, so DefaultValues holds constructor defaults until the
        /// application starts.
        /// </summary>
        void IScopeApplication.StartApplication()
        {
            RefreshDefaultValues();
        }

        /// <summary>
        /// Detaches the save handlers from the cleaner and job lists and drops them, so later
        /// changes to those instances are no longer written.
        /// </summary>
        void IScopeApplication.CloseApplication(Exception expError)
        {
            if (_mruFilesCleaner != null)
            {
                _mruFilesCleaner.CollectionChanged -= _mruFilesCleaner_CollectionChanged;
                _mruFilesCleaner = null;
            }
            if (_mruFilesJob != null)
            {
                _mruFilesJob.CollectionChanged -= _mruFilesJob_CollectionChanged;
                _mruFilesJob = null;
            }
        }
        #endregion
        #region " Events "
        /// <summary>
        /// Saves the full profile collection on any change, whatever the kind of change.
        /// </summary>
        private void _dataProfiles_CollectionChanged(IObservableCollectionIndexed<DataProfile> sender, CollectionChangeEventIndexedEventArgs<DataProfile> args)
        {
            var svcAppEnvironment = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
            DataProfileHelperLocal.SaveProfiles(svcAppEnvironment, _dataProfiles);
        }
        /// <summary>
        /// Rewrites the whole stored list under its setting name on each change. The other two MRU
        /// handlers do the same for their lists.
        /// </summary>
        private void _mruFilesLocation_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var svcFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
            General.FileListWrite(svcFacilities.UserSettings, MRU_LOCATION_SETTING_NAME, "MRU", _mruFilesLocation);
        }
        private void _mruFilesJob_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var svcFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
            General.FileListWrite(svcFacilities.UserSettings, MRU_JOB_SETTING_NAME, "MRU", _mruFilesJob);
        }
        private void _mruFilesCleaner_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var svcFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
            General.FileListWrite(svcFacilities.UserSettings, MRU_CLEANER_SETTING_NAME, "MRU", _mruFilesCleaner);
        }
        #endregion
    }
}
