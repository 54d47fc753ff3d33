/*
 * Contract for a document panel that owns a data document and presents it in a grid. It exposes
 * the file name, a user read-only flag, a block panel choice, a row number offset and four effect
 * collections for headers and cells. Its calls refresh the title, read-only state and status,
 * create cell and column iterators, attach and detach the view, and show, sync or close a compare
 * or snapshot. It also covers new, open, save, reload, refresh and close for its document.
 */
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Constant;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;
using DataCompare.Engine.Document;
using DataCompare.Engine.Document.Compare;
using DataCompare.Engine.Document.Constant;
using DataCompare.WPFGUI.Messages.Constant;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using WelmeLio.Core.MVVM.EntityRelationship;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using System;
using WelmeLio.Core.MVVM;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Shared;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface
{
    public interface IDocumentPanelData : IDocumentPanel, IViewModel, IDataPresenter
    { 
        DataDocument DataDocument { get; }
        String FileName { get; }
        bool ReadOnlyUser { get; set; }

        BlockPanelType BlockPanel { get; set; }
        int RowNumberOffset { get; set; }

        PresentEffectCollection GridHeaderEffects { get; }
        PresentEffectCollection ColumnHeaderEffects { get; }
        PresentEffectCollection RowHeaderEffects { get; }
        PresentEffectCollection CellEffects { get; }

        void UpdateTitle();
        void UpdateReadOnly();
        void UpdateStatus();

        /// <summary>
        /// Each iterator walks the given bounds, and wrap is passed through to it; one overload
        /// also takes a starting cell.
        /// </summary>
        ICellIterator CreateCellIterator(CellRect bounds, bool wrap);
        ICellIterator CreateCellColumnIterator(CellRect bounds, bool wrap);
        ICellIterator CreateColumnIterator(CellRect bounds, bool wrap);
        ICellIterator CreateCellIterator(CellRect bounds, Cell position, bool wrap);

        /// <summary>
        /// A pair of hooks called around attaching and detaching the view.
        /// </summary>
        void OnViewAttached();
        void OnViewDetaching();

        void RefreshGridLayout();

        /// <summary>
        /// left tells the panel which side of the compare it shows.
        /// </summary>
        bool ShowCompare(DocumentCompare documentCompare, bool left);
        bool SyncCompare(IDocumentPanelData other);
        bool CloseCompare();

        bool ShowSnapShot();
        bool CloseSnapShot();

        /// <summary>
        /// Holding and releasing notifications form a pair, and the release returns a bool.
        /// </summary>
        void HoldNotify();
        bool ReleaseNotify();

        void Document_New(DataCompare.Engine.Document.DataDocument dataDocument);
        void Document_New(IAdapter adapter, int?[] columnMappings);
        void Document_Open(string strFileName);
        bool Document_CanSave();
        bool Document_CanSaveAs();
        bool Document_HasChanged();
        bool Document_Save(bool closeOnComplete);
        bool Document_SaveNow();
        bool Document_SaveAs(bool closeOnComplete);
        void Document_Reload();
        void Document_Refresh();
        void Document_Close();





    }
}
