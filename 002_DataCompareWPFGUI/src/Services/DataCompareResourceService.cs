/*
 * Application-scoped service that builds shared resources on first access: a background processor,
 * data profiles, an associated-file list and two most-recently-used file lists read from user
 * settings. Profiles and both MRU lists are written back in full each time their collections
 * change, through handlers attached after loading. Default values are read from settings when the
 * application starts and can be reread later. StartUndoCleanUp runs a background cleanup task over
 * the capture directory and logs a summary when it ends.
 */
namespace DataCompare.WPFGUI.Services {
    using System;
    using System.Collections.Specialized;
    using DataCompare.Engine.Actions.Shared.Constant;
    using DataCompare.WPFGUI.Contract;
    using DataCompare.WPFGUI.Helper;
    using DataCompare.WPFGUI.Model;
    using WelmeLio.Core.Architecture.EntityRelationship;
    using WelmeLio.ApplicationCore.Boot.Interfaces;
    using WelmeLio.Core.Architecture;
    using WelmeLio.Core.Architecture.Logging;
    using WelmeLio.Core.Collections.Events;
    using WelmeLio.Core.Collections.Interfaces;
    using WelmeLio.Core.WPFGUI.FileCollection;
    using WelmeLio.Core.WPFGUI.SettingsSpecialised;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture;
    using WelmeLio.Core.Text.Extensions;
    using WelmeLio.Core.Text.TextFile;
    using System.Threading;
    using DataApp.Shared.Engine.FormatList;
    using DataApp.Shared.Engine.Helper;
    using WelmeLio.Core.Architecture.Logging.Components;
    using WelmeLio.Core.Architecture.Logging.Extentions;
    using DataCompare.WPFGUI.Tasks;

    public class DataCompareResourceService : IDataCompareResourceService, IScopeApplication {
        /// <summary>
        /// This stays the same instance for the service's lifetime and RefreshDefaultValues
        /// overwrites its values in place, so anyone holding DefaultValues sees the new values.
        /// </summary>
        private readonly ToolDefaultValues _defaultValues = new ToolDefaultValues();

        private DataProfileCollection _dataProfiles;
        private FileListCompiler _fileListCompiler;
        private MRUFileCollection _mruFilesLocation;
        private MRUFileCollection _mruFilesDocument;
        private Background _backgroundProcessor;

        /// <summary>
        /// These keys are used both to read the lists in the getters and to write them back in the
        /// change handlers.
        /// </summary>
        private const string MRU_LOCATION_SETTING_NAME = "MRUListLocation";
        private const string MRU_JOB_SETTING_NAME = "MRUListJob";

        public Background SharedProcessor {
            get {
                if (_backgroundProcessor == null) {
                    // Uses at least four threads: two processors give 4, twelve give 12.
                    var maxThread = Math.Max(4, Environment.ProcessorCount);
                    _backgroundProcessor = Background.CreatePrivate(ThreadPriority.Highest, maxThread);
                }

                return _backgroundProcessor;
            }
        }

        public DataProfileCollection DataProfiles {
            get {
                if (_dataProfiles == null) {
                    var appEnvironment = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();

                    // Profiles load once, and the handler attached next saves the whole profile
                    // collection on each change.
                    _dataProfiles = DataProfileHelperLocal.LoadProfiles(appEnvironment);
                    _dataProfiles.CollectionChanged += _dataProfiles_CollectionChanged;
                }

                return _dataProfiles;
            }
        }

        public FileListCompiler AscociatedFiles {
            get {
                if (_fileListCompiler == null) {
                    _fileListCompiler = new FileListCompiler();
                    // Reading DataProfiles here loads the profiles if they are not yet loaded.
                    // Their extensions are added before the standard ones.
                    FileListCompilerHelper.AddSettingExtensions(_fileListCompiler, DataProfiles);
                    FileListCompilerHelper.AddStandardExtensions(_fileListCompiler);
                }

                return _fileListCompiler;
            }
        }

        public ToolDefaultValues DefaultValues {
            get {
                return _defaultValues;
            }
        }

        public MRUFileCollection MRUFilesLocation {
            get {
                if (_mruFilesLocation == null) {
                    var appSettings = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();

                    // Capacity comes from user setting File/MaxRecentFiles, with 10 passed as the
                    // default.
                    var maxRecentItems = appSettings.UserSettings.GetValue<int>("File/MaxRecentFiles", 10);

                    // Setup the MRU lists
                    _mruFilesLocation = new MRUFileCollection(maxRecentItems);
                    // Stored entries are read before the change handler is attached, so filling
                    // the list does not write it straight back.
                    General.FileListRead(appSettings.UserSettings, MRU_LOCATION_SETTING_NAME, _mruFilesLocation);
                    _mruFilesLocation.CollectionChanged += _mruFilesLocation_CollectionChanged;
                }

                return _mruFilesLocation;
            }
        }

        public MRUFileCollection MRUFilesDocument {
            get {
                if (_mruFilesDocument == null) {
                    var appSettings = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();

                    var maxRecentItems = appSettings.UserSettings.GetValue<int>("File/MaxRecentFiles", 10);

                    // Setup the MRU lists
                    _mruFilesDocument = new MRUFileCollection(maxRecentItems);
                    General.FileListRead(appSettings.UserSettings, MRU_JOB_SETTING_NAME, _mruFilesDocument);
                    _mruFilesDocument.CollectionChanged += _mruFilesDocument_CollectionChanged;
                }

                return _mruFilesDocument;
            }
        }

        /// <summary>
        /// A null or empty documentID runs a general cleanup with HoursToKeep 1. Otherwise the
        /// cleanup targets that document with HoursToKeep 0.
        /// </summary>
        public void StartUndoCleanUp(string documentID = null) {
            var messageData = new UndoCleanUpMessage();
            messageData.DirectoryPath = CaptureFactory.CapturePathRoot;

            if (string.IsNullOrEmpty(documentID)) {
                messageData.DocumentID = string.Empty;
                // One flush an hour
                messageData.HoursToKeep = 1;
            }
            else {
                messageData.DocumentID = documentID;
                // No Flush
                messageData.HoursToKeep = 0;
            }

            // EndUndoCleanUp is passed as the callback that receives the task's tracker.
            Background.Messenger.Start<TaskUndoCleanUp, UndoCleanUpMessage, UndoCleanUpReply>(messageData, EndUndoCleanUp);
        }

        /// <summary>
        /// Logs an information entry from the tracker's reply: the quoted directory path on one
        /// line, then a count such as '3 directories removed' on the next.
        /// </summary>
        private void EndUndoCleanUp(WelmeLio.Core.Architecture.Interface.ITracker<UndoCleanUpReply> trackerCleanUp) {

            var summaryMessage = new LogMessageBuilder("Undo cleanup", MessageType.Information);
            summaryMessage.Write("'");
            summaryMessage.Write(trackerCleanUp.Result.DirectoryPath);
            summaryMessage.WriteLine("'");
            summaryMessage.Write(trackerCleanUp.Result.DirectoriesRemoved);
            summaryMessage.WriteLine(" directories removed");

            AppLog.Output.Write(summaryMessage);
        }

        public void RefreshSettings() {
            int MaxRecentItems;

            var sourceSettingUser = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>().UserSettings;

            MaxRecentItems = sourceSettingUser.GetValue<int>("File/MaxRecentFiles", 10);
        }

        /// <summary>
        /// Four values come from AppSettings and MaxCellSize from UserSettings. Each call passes a
        /// default for when nothing is stored, such as UTF8_NOBOM encoding or 128 for cell size.
        /// The keys must stay as spelled to find stored values.
        /// </summary>
        public void RefreshDefaultValues() {
            var sourceAppSettings = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();

            _defaultValues.Encoding = sourceAppSettings.AppSettings.GetValue<TextFileEncoding.EncodingSupported>("Defaults/Encoding", TextFileEncoding.EncodingSupported.UTF8_NOBOM);
            _defaultValues.CellSeparator = sourceAppSettings.AppSettings.GetValue<LineBreak.Format>("Defaults/CellSeperator", LineBreak.Format.CRNL);
            _defaultValues.LineSeparator = sourceAppSettings.AppSettings.GetValue<LineBreak.Format>("Defaults/LineSeperator", LineBreak.Format.CRNL);
            _defaultValues.AppendExtraLine = sourceAppSettings.AppSettings.GetValue<bool>("Defaults/AppendExtraLine", false);
            _defaultValues.MaxCellSize = sourceAppSettings.UserSettings.GetValue<int>("File/MaxCellSize", 128);
        }

        #region IScopeApplication Implementation

        void IScopeApplication.InitialiseApplication() {
        }

        /// <summary>
        /// Defaults are loaded only here and in RefreshDefaultValues, so before start DefaultValues
        /// holds zero values.
        /// </summary>
        void IScopeApplication.StartApplication() {
            RefreshDefaultValues();
        }
        void IScopeApplication.CloseApplication(Exception expError) {
        }

        #endregion IScopeApplication Implementation

        #region Support Methods
        /// <summary>
        /// Saves the whole collection on every change, whatever kind of change it was.
        /// </summary>
        private void _dataProfiles_CollectionChanged(IObservableCollectionIndexed<DataProfile> sender, CollectionChangeEventIndexedEventArgs<DataProfile> args) {
            var sourceAppEnvrionment = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
            DataProfileHelperLocal.SaveProfiles(sourceAppEnvrionment, _dataProfiles);
        }

        /// <summary>
        /// Writes the full location list under the same key it was read from.
        /// </summary>
        private void _mruFilesLocation_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            var sourceAppSettings = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();
            General.FileListWrite(sourceAppSettings.UserSettings, MRU_LOCATION_SETTING_NAME, "MRU", _mruFilesLocation);
        }

        /// <summary>
        /// Does the same as the location handler, for the document list under its own key.
        /// </summary>
        private void _mruFilesDocument_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            var sourceAppSettings = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();
            General.FileListWrite(sourceAppSettings.UserSettings, MRU_JOB_SETTING_NAME, "MRU", _mruFilesDocument);
        }

        #endregion Support Methods
    }
}
