/*
 * Ties a file on disk to an in-memory Table and the View made from it, and reports load and save
 * progress and file details to bound views. Instances come only from FromFile, which sets the file
 * name (opening the file tracker) and attaches a fresh Table. Loads and saves are bracketed.
 * LoadBegin and SaveBegin set HoldChangeCheck and a status, and the Complete and Incomplete calls
 * clear the hold, with the load paths and SaveUpdate resyncing the tracker and LastSaved.
 * Disposing sets the table to null, and that setter disposes both the view and the table.
 */
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataApp.Shared.Engine.ExchangeEdit.Macro;
using DataStream.WPFGUI.WindowView.Main.Page.Document.Constant;
using WelmeLio.Core.Common;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using System;
using System.Globalization;
using System.IO;
using DataApp.Shared.WPFGUI.ViewWindow.TableViewer.Actions.Interface;

namespace DataStream.WPFGUI.WindowView.Main.Page.Document.Model
{
    public class DataDocument : NotificationObject, IDocument, IDisposable
    {
        private bool _bDisposed;
        /// <summary>
        /// Fixed at construction and stamped onto every table attached, as its DocumentID.
        /// </summary>
        private readonly Guid _guidID;

        private readonly FileTracker _fileInfo = new FileTracker();

        private string _strDisplayName = string.Empty;
        private string _strFileName = string.Empty;

        /// <summary>
        /// Kept in step with _ciDocumentRegion by the DocumentRegionName setter.
        /// </summary>
        private string _strDocumentRegion = CultureInfo.CurrentCulture.Name;

        private StorageState _storageState;
        private CultureInfo _ciDocumentRegion = CultureInfo.CurrentCulture;
        private IConfiguration _configuration;

        private DateTime? _lastSaved;
        private bool _readOnlyUser;

        private Table _tableDocument;
        private View _viewDocument;

        /// <summary>
        /// Private, so FromFile is the only way to create a document.
        /// </summary>
        private DataDocument()
        {
            _guidID = Guid.NewGuid();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The table and view are released only on the Dispose() path. The finalizer path skips
        /// them because other managed objects may already be finalized. The flag is set on every
        /// call, so later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)
                {
                    DocumentTable = null;
                }
            }

            _bDisposed = true;
        }

        protected bool _Disposed => _bDisposed;

        protected void _CheckDisposed()
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        ~DataDocument()
        {
            Dispose(false);
        }

        public Guid ID => _guidID;

        /// <summary>
        /// With a file name, this returns just the file part of the path, for example
        /// "C:\data\sales.csv" gives "sales.csv". The display name is used only while there is no
        /// file name.
        /// </summary>
        public string Name
        {
            get
            {
                return string.IsNullOrEmpty(_strFileName) ? _strDisplayName : Path.GetFileName(_strFileName);
            }
            private set
            {
                if (string.IsNullOrEmpty(_strFileName))
                {
                    SetAndNotify(ref _strDisplayName, value);
                }
                else
                {
                    _strDisplayName = null;
                }
            }
        }

        public string FileName
        {
            get => _strFileName;
            // Acts only on a real change. The tracker is closed and then reopened on the new path,
            // and an empty path leaves it closed. Name and FileLocation both derive from this, so
            // both are raised.
            private set
            {
                if (SetAndNotify(ref _strFileName, value))
                {
                    _fileInfo.Close();

                    if (!string.IsNullOrEmpty(_strFileName))
                    {
                        _fileInfo.Open(_strFileName);
                        _strDisplayName = null;
                    }

                    RaisePropertyChanged(nameof(Name));
                    RaisePropertyChanged(nameof(FileLocation));
                }
            }
        }

        public string FileLocation => _fileInfo.Location;

        public StorageState StorageStatus
        {
            get => _storageState;
            private set => SetAndNotify(ref _storageState, value);
        }

        public DateTime? LastSaved
        {
            get => _lastSaved;
            private set => SetAndNotify(ref _lastSaved, value);
        }

        /// <summary>
        /// ReadOnly combines the user flag with the file's flag. ReadOnlySource ignores the user
        /// flag and adds the configuration's own read-only setting instead.
        /// </summary>
        public bool ReadOnly => _readOnlyUser || _fileInfo.ReadOnly;

        public bool ReadOnlySource => _configuration?.ReadOnly == true || _fileInfo.ReadOnly;

        public bool ReadOnlyUser
        {
            get => _readOnlyUser;
            set
            {
                if (SetAndNotify(ref _readOnlyUser, value))
                {
                    RaisePropertyChanged(nameof(ReadOnly));
                }
            }
        }

        public string FileSizeDescription => _fileInfo.FileSize.SizeDescription();

        public string FileAttributesDescription => _fileInfo.Attributes?.ToString();

        public string DocumentRegionName
        {
            get => _strDocumentRegion;
            // An unknown name makes GetCultureInfo throw, and the current culture is used instead.
            // The stored name is then replaced by the resolved culture's name, so for example
            // "en-us" is kept as "en-US".
            set
            {
                if (SetAndNotify(ref _strDocumentRegion, value))
                {
                    try
                    {
                        _ciDocumentRegion = CultureInfo.GetCultureInfo(value);
                    }
                    catch (Exception)
                    {
                        _ciDocumentRegion = CultureInfo.CurrentCulture;
                    }

                    _strDocumentRegion = _ciDocumentRegion.Name;
                }
            }
        }

        public CultureInfo DocumentRegion => _ciDocumentRegion;

        public IConfiguration Configuration
        {
            get => _configuration;
            private set
            {
                if (!Equals(_configuration, value))
                {
                    _configuration = value;

                    RaisePropertyChanged(nameof(Configuration));
                }
            }
        }

        public Table DocumentTable
        {
            get => _tableDocument;

            // The view is disposed before the table because it was created from that table. A new
            // table gets this document's ID and a fresh simple view. Assigning null leaves
            // DataView null, and assigning the same instance does nothing.
            private set
            {
                if (!Equals(_tableDocument, value))
                {
                    if (_viewDocument is not null)
                    {
                        _viewDocument.Dispose();
                        _viewDocument = null;
                    }

                    if (_tableDocument is not null)
                    {
                        _tableDocument.Dispose();
                        _tableDocument = null;
                    }

                    _tableDocument = value;

                    if (_tableDocument is not null)
                    {
                        _tableDocument.DocumentID = _guidID.ToString();
                        _viewDocument = _tableDocument.CreateSimpleView();
                    }
                }
            }
        }

        public View DataView => _viewDocument;

        public bool SourceHasChanged()
        {
            return _fileInfo.HasCHanged();
        }

        /// <summary>
        /// Each of the raised properties reads from the tracker, so they all must be refreshed
        /// after a sync.
        /// </summary>
        public void SourceSync()
        {
            _fileInfo.Sync();

            LastSaved = _fileInfo.LastWrite;

            RaisePropertyChanged(nameof(ReadOnly));
            RaisePropertyChanged(nameof(ReadOnlySource));
            RaisePropertyChanged(nameof(FileSizeDescription));
            RaisePropertyChanged(nameof(FileAttributesDescription));
        }

        /// <summary>
        /// Auto-save is offered only when the tracked file still exists on disk.
        /// </summary>
        public bool SourceCanAutoSave()
        {
            return _fileInfo.FileExists;
        }

        /// <summary>
        /// Uses the document's stored configuration; the overload below takes one from the caller
        /// instead.
        /// </summary>
        public IAdapter CreateFileAdaptor(string fileName, ExchangeOptionsCSV autoDetectOptions)
        {
            return AdapterMacros.CreateCSVFileAdaptor(fileName, _configuration, autoDetectOptions);
        }

        public IAdapter CreateFileAdaptor(string fileName, ExchangeOptionsCSV autoDetectOptions, IConfiguration configuration)
        {
            return AdapterMacros.CreateCSVFileAdaptor(fileName, configuration, autoDetectOptions);
        }

        /// <summary>
        /// Holds the tracker's change check for the whole load, until LoadComplete or
        /// LoadIncomplete clears it.
        /// </summary>
        public void LoadBegin()
        {
            _fileInfo.HoldChangeCheck = true;
            StorageStatus = StorageState.Loading;
        }

        /// <summary>
        /// Keeps a clone rather than the caller's object, and a null argument keeps the previous
        /// configuration. The configuration must implement ICloneable or the cast throws. The field
        /// is written directly, so no Configuration change is raised.
        /// </summary>
        public void LoadComplete(IConfiguration configuration)
        {
            if (configuration is not null)
            {
                _configuration = ((ICloneable)configuration).Clone() as IConfiguration;
            }

            StorageStatus = StorageState.Complete;

            _fileInfo.Sync();
            LastSaved = _fileInfo.LastWrite;

            _fileInfo.HoldChangeCheck = false;
        }

        /// <summary>
        /// Marks the data as partial but still resyncs the tracker, and leaves the configuration
        /// unchanged.
        /// </summary>
        public void LoadIncomplete()
        {
            StorageStatus = StorageState.Partial;

            _fileInfo.Sync();
            LastSaved = _fileInfo.LastWrite;

            _fileInfo.HoldChangeCheck = false;
        }

        public void SaveBegin()
        {
            _fileInfo.HoldChangeCheck = true;
            StorageStatus = StorageState.Saving;
        }

        /// <summary>
        /// Does not resync the tracker; SaveUpdate is what refreshes the file details and
        /// LastSaved.
        /// </summary>
        public void SaveComplete()
        {
            StorageStatus = StorageState.Complete;
            _fileInfo.HoldChangeCheck = false;
        }

        /// <summary>
        /// A new name reopens the tracker on that path before the sync, so LastSaved reflects the
        /// file just written.
        /// </summary>
        public void SaveUpdate(string fileName)
        {
            FileName = fileName;

            _fileInfo.Sync();
            LastSaved = _fileInfo.LastWrite;
        }

        /// <summary>
        /// The initializer runs the private setters. Configuration is already null, so setting it
        /// raises nothing, and FileName opens the tracker. LastSaved comes from the file's current
        /// write time before any load.
        /// </summary>
        public static DataDocument FromFile(string strFileName)
        {
            DataDocument doc = new DataDocument
            {
                Configuration = null,
                FileName = strFileName
            };

            doc.LastSaved = doc._fileInfo.LastWrite;

            doc.DocumentTable = new Table();

            return doc;
        }
    }
}
