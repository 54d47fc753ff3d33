/*
 * Wraps a document's main table view so the window can show it. Its titles are read live from the
 * owning document, and UpdateState raises their change notices after the document's name or file
 * changes. CanClose is false, and the view is disposed with the wrapper.
 */
using System;
using DataCompare.Engine.Document.Constant;
using DataCompare.Engine.Document.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Document.DocumentView
{
    /// <summary>
    /// The main view of a document, showing the whole table; it closes with the document.
    /// </summary>
    public class DocumentViewMain : NotificationObject, IDataView, IDisposable
    {
        private readonly Guid _id = Guid.NewGuid();
        private readonly DataDocument _document;
        private View _dataView;

        public DocumentViewMain(DataDocument document, View dataView)
        {
            _document = document;
            _dataView = dataView;
        }

        public void Dispose()
        {
            // Afterwards DataView is null and a second Dispose does nothing.
            _dataView?.Dispose();
            _dataView = null;
        }

        public Guid ID => _id;

        public DataDocument Document => _document;

        public bool CanClose => false;

        public string TypeName => "Main";

        /// <summary>
        /// Falls back to the document's display name when it has no file.
        /// </summary>
        public string DisplayName => _document.Name;

        public string Description => _document.FileName;

        public DataViewType ViewType => DataViewType.Main;

        public View DataView => _dataView;

        public void UpdateState()
        {
            RaisePropertyChanged(nameof(DisplayName));
            RaisePropertyChanged(nameof(Description));
        }
    }
}
