/*
 * Undo record for reordering the rows of a document's main view. It stores a row order index and
 * the sort that went with it. Undo snapshots the view's current order and sort as the redo state
 * before applying the stored ones, and Redo does the mirror step, so each call swaps which state
 * is held. If the document has no main view, neither call changes anything and the stored state is
 * kept.
 */
using System.Diagnostics.CodeAnalysis;

using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Document;

using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Shared.Model
{
    public class ActionCaptureSortChange : ActionCapture
    {
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private IDIndexStatic64<Row> _indexUndo;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private RowSort _rsUndo;

        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private IDIndexStatic64<Row> _indexRedo;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private RowSort _rsRedo;


        /// <summary>
        /// Takes the document and flags directly, for callers with no command or context; the
        /// selection stays null.
        /// </summary>
        public ActionCaptureSortChange(DataDocument dataDocument, RefreshFlags refreshFlags, IDIndexStatic64<Row> indexUndo, RowSort rsUndo)
            : base(dataDocument, refreshFlags)
        {
            _indexUndo = indexUndo;
            _rsUndo = rsUndo;
        }

        public ActionCaptureSortChange(ICommandAction command, ActionContext context, IDIndexStatic64<Row> indexUndo, RowSort rsUndo)
            : base(command, context, null)
        {
            _indexUndo = indexUndo;
            _rsUndo = rsUndo;
        }


        public override bool HasChanges()
        {
            if (_indexUndo == null)
                return false;

            return _indexUndo.Count > 0;
        }

        /// <summary>
        /// The size is the number of entries in the stored row order, and only more than 1000
        /// counts as large.
        /// </summary>
        public override bool WasLargeChange()
        {
            if (_indexUndo == null)
                return false;

            return _indexUndo.Count > 1000;
        }


        public override void Undo()
        {
            if (_indexUndo != null)
            {
                View view;

                view = ResolveView();
                if (view != null)
                {
                    // The snapshot must be taken before ApplyRowOrder, otherwise the redo state
                    // would record the order just restored.
                    _rsRedo = view.Rows.Sort.Clone();
                    _indexRedo = view.Rows.GetRowOrder();
                    view.Rows.ApplyRowOrder(_indexUndo, _rsUndo);
                    _indexUndo = null;
                }
            }

            base.Undo();
        }

        public override void Redo()
        {
            if (_indexRedo != null)
            {
                View view;

                view = ResolveView();
                if (view != null)
                {
                    _rsUndo = view.Rows.Sort.Clone();
                    _indexUndo = view.Rows.GetRowOrder();
                    view.Rows.ApplyRowOrder(_indexRedo, _rsRedo);
                    _indexRedo = null;
                }
            }

            base.Redo();
        }


        /// <summary>
        /// Reordering reports no message, so callers get an empty string.
        /// </summary>
        public override string MakeChangeMessage()
        {
            return string.Empty;
        }
    }
}
