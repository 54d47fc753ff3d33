/*
 * Undo record for edits to grid cells, holding one edit capture at a time. Undo reverses the
 * stored capture and keeps the capture that reversal returns for Redo, and Redo does the reverse,
 * so the record flips between an undo state and a redo state.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using DataCompare.Engine.Actions.Interface;

using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;

namespace DataCompare.Engine.Actions.Shared.Model
{
    public class ActionCaptureGridChange : ActionCapture
    {
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private IEditCapture _undoCapture;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private IEditCapture _redoCapture;


        public ActionCaptureGridChange(ICommandAction command, ActionContext context, IEditCapture undoCapture)
            : base(command, context, null)
        {
            _undoCapture = undoCapture;
        }

        public ActionCaptureGridChange(ICommandAction command, ActionContext context, CellSelection cellSelection, IEditCapture undoCapture)
            : base(command, context, cellSelection)
        {
            _undoCapture = undoCapture;
        }

        public override bool HasChanges()
        {
            if (_undoCapture == null)
                return false;

            return _undoCapture.ChangeCount > 0;
        }

        /// <summary>
        /// The threshold is strict: a capture with 1000 changes is not large, one with 1001 is.
        /// </summary>
        public override bool WasLargeChange()
        {
            if (_undoCapture == null)
                return false;

            return _undoCapture.ChangeCount > 1000;
        }


        public override void Undo()
        {
            if (_undoCapture != null)
            {
                // Clearing the undo capture after reversing means a second Undo without a Redo in
                // between does nothing to the grid; the grid is reversed before the base replays
                // property changes.
                _redoCapture = _undoCapture.ReverseChanges();
                _undoCapture = null;
            }

            base.Undo();
        }

        public override void Redo()
        {
            if (_redoCapture != null)
            {
                _undoCapture = _redoCapture.ReverseChanges();
                _redoCapture = null;
            }

            base.Redo();
        }


        /// <summary>
        /// Counts cells rather than changes; with three cells changed this gives the text "3
        /// cell(s) changed.", and with none an empty string.
        /// </summary>
        public override string MakeChangeMessage()
        {
            if (_undoCapture.CellChangeCount > 0)
                return String.Format("{0} cell(s) changed.", _undoCapture.CellChangeCount);

            return String.Empty;
        }
    }
}
