using System;
using System.Globalization;
using System.IO;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataCompare.Engine.Document.Constant;
using DataCompare.Engine.Document.DocumentView;
using DataCompare.Engine.Document.Interface;
using WelmeLio.Core.ActionUndoStructure;
using WelmeLio.Core.Common;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataCompare.Engine.Document
{
    /// <summary>
    /// One open table document: its file, table, main view, configuration, read-only flags,
    /// region, load state and undo history. The table and view belong to this object and are
    /// disposed with it.
    /// </summary>
    public class DataDocument : NotificationObject, IDisposable
    {
        private bool _bDisposed;
        private readonly Guid _guidID = Guid.NewGuid();
        private readonly FileTracker _fileInfo = new FileTracker();
        private readonly ActionUndoBroker _undoBroker = new ActionUndoBroker();

        private string _strDisplayName = string.Empty;
        private string _strFileName = string.Empty;
        private StorageState _storageState;
        private CultureInfo _ciDocumentRegion = CultureInfo.CurrentCulture;
        private IConfiguration _configuration;
        private bool _readOnlyUser;

        private Table _tableDocument;
        private DocumentViewMain _mainView;

        public DataDocument(string displayName, Table table, IConfiguration configuration)
        {
            _strDisplayName = displayName;
            _configuration = configuration;
            DocumentTable = table;
        }

        public void Dispose()
        {
            if (!_bDisposed)
            {
                DocumentTable = null;
                _fileInfo.Close();
                _bDisposed = true;
            }
        }

        /// <summary>
        /// The file name without its folder, or the display name of a document without a file.
        /// </summary>
        public string Name => string.IsNullOrEmpty(_strFileName) ? _strDisplayName : Path.GetFileName(_strFileName);

        public string FileName
        {
            get => _strFileName;
            set
            {
                if (SetAndNotify(ref _strFileName, value))
                {
                    _fileInfo.Close();
                    if (!string.IsNullOrEmpty(_strFileName))
                        _fileInfo.Open(_strFileName);

                    RaisePropertyChanged(nameof(Name));
                    RaisePropertyChanged(nameof(ReadOnly));
                    RaisePropertyChanged(nameof(ReadOnlySource));
                }
            }
        }

        public StorageState StorageStatus
        {
            get => _storageState;
            set => SetAndNotify(ref _storageState, value);
        }

        /// <summary>
        /// Locked by the user or by the source.
        /// </summary>
        public bool ReadOnly => _readOnlyUser || ReadOnlySource;

        /// <summary>
        /// The configuration or the file forbids writing.
        /// </summary>
        public bool ReadOnlySource => _configuration?.ReadOnly == true || _fileInfo.ReadOnly;

        public bool ReadOnlyUser
        {
            get => _readOnlyUser;
            set
            {
                if (SetAndNotify(ref _readOnlyUser, value))
                    RaisePropertyChanged(nameof(ReadOnly));
            }
        }

        /// <summary>
        /// The culture used to sort and compare the document's text.
        /// </summary>
        public CultureInfo DocumentRegion
        {
            get => _ciDocumentRegion;
            set => SetAndNotify(ref _ciDocumentRegion, value ?? CultureInfo.CurrentCulture);
        }

        public IConfiguration Configuration
        {
            get => _configuration;
            set
            {
                if (!Equals(_configuration, value))
                {
                    _configuration = value;
                    RaisePropertyChanged(nameof(Configuration));
                    RaisePropertyChanged(nameof(ReadOnlySource));
                    RaisePropertyChanged(nameof(ReadOnly));
                }
            }
        }

        public ActionUndoBroker UndoBroker => _undoBroker;

        public Table DocumentTable
        {
            get => _tableDocument;
            private set
            {
                if (!Equals(_tableDocument, value))
                {
                    // The view is made from the table, so it goes first.
                    _mainView?.Dispose();
                    _mainView = null;
                    _tableDocument?.Dispose();

                    _tableDocument = value;
                    if (_tableDocument != null)
                    {
                        _tableDocument.DocumentID = _guidID.ToString();
                        _mainView = new DocumentViewMain(this, _tableDocument.CreateSimpleView());
                    }
                    _undoBroker.Clear();
                }
            }
        }

        public IDataView MainView => _mainView;

        /// <summary>
        /// Replaces the table, as after a reload.
        /// </summary>
        public void ReplaceTable(Table table)
        {
            DocumentTable = table;
            RaisePropertyChanged(nameof(MainView));
        }

        /// <summary>
        /// The file exists, so the document can be saved back without asking for a name.
        /// </summary>
        public bool SourceCanAutoSave()
        {
            return _fileInfo.FileExists;
        }

        public bool SourceHasChanged()
        {
            return _fileInfo.HasCHanged();
        }

        public void SourceSync()
        {
            _fileInfo.Sync();
            RaisePropertyChanged(nameof(ReadOnly));
            RaisePropertyChanged(nameof(ReadOnlySource));
        }
    }
}
