/*
 * Base for the undo records that commands return: each holds the document it changed, the refresh
 * flags in force, and optionally the cell selection involved. Subclasses undo and redo their own
 * change and then call the base, which replays a property undo list created only on first access.
 * The second constructor resolves the document from the context's active side and takes the flags
 * from the command itself.
 */
using System.Diagnostics.CodeAnalysis;

using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Document;

using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.ActionUndoStructure.Specialised;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Shared.Model
{
    public abstract class ActionCapture : IActionUndo
    {
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private readonly DataDocument _document;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private readonly RefreshFlags _refreshFlags;

        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private readonly CellSelection _cellSelection;
        /// <summary>
        /// Left null until ProperyUndoList is first read, so records that never touch properties
        /// skip the list entirely during Undo and Redo.
        /// </summary>
        private SimpleUndoList _undoPropertyList;

        public abstract bool HasChanges();
        public abstract bool WasLargeChange();

        public abstract string MakeChangeMessage();


        protected ActionCapture(DataDocument dataDocument, RefreshFlags refreshFlags)
        {
            _document = dataDocument;
            _refreshFlags = refreshFlags;

            _cellSelection = null;
        }

        protected ActionCapture(ICommandAction command, ActionContext context, CellSelection cellSelection)
        {
            // Uses the context's active side, not the command's Orientation, to pick the document.
            _document = context.ResolveSide().Document;
            _refreshFlags = command.RefreshFlags;

            _cellSelection = cellSelection;
        }


        public DataDocument Document => _document;
        public CellSelection Selection => _cellSelection;

        public RefreshFlags RefreshFlags => _refreshFlags;

        public SimpleUndoList ProperyUndoList 
        { 
            get 
            {
                if (_undoPropertyList == null)
                    _undoPropertyList = new SimpleUndoList();

                return _undoPropertyList;
            }
        }


        public virtual void Undo()
        {
            if (_undoPropertyList != null)
                _undoPropertyList.Undo();
        }

        public virtual void Redo()
        {
            if (_undoPropertyList != null)
                _undoPropertyList.Redo();
        }

        /// <summary>
        /// Returns null when the document has no main view; the sort capture then leaves its stored
        /// state unchanged.
        /// </summary>
        protected View ResolveView()
        {
            return _document.MainView?.DataView;
        }
    }
}
