/*
 * Keeps a linear undo history with a marker at the last applied command, so entries after the
 * marker form the redo tail. Push discards that tail before appending. Undo and Redo move the
 * marker one step and raise the owning CommandBroker's before and after events, with its UndoRedo
 * flag set throughout. A second marker records the position at a save, which AtStorageMarker and
 * ContainsPersistCommands compare with the current one.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Forms.CommandStructure
{
    public class CommandList
    {
        #region Class Memebers [4]

        private readonly CommandBroker _cbOwner;
        private readonly List<ICommandUndo> _lstCommands;

        private readonly object _objLock = new object();

        /// <summary>
        /// Index of the last applied command: -1 when nothing is applied, Count - 1 when nothing
        /// can be redone.
        /// </summary>
        private int _intMarker = -1;

        /// <summary>
        /// Copy of _intMarker taken by SetStorageMarker; int.MinValue once discarded, a value
        /// _intMarker never takes.
        /// </summary>
        private int _intStorageMarker = -1;

        #endregion

        #region Contructors [1]

        internal CommandList(CommandBroker cbOwner)
        {
            _cbOwner = cbOwner;
            _lstCommands = new List<ICommandUndo>();
        }

        #endregion

        #region Public Properties [1]

        public int Count
        {
            get
            {
                lock (_objLock) return _lstCommands.Count;
            }
        }

        #endregion

        #region Public Method [14]

        public void Push(ICommandUndo cmdRequest)
        {
            lock (_objLock)
            {
                // Example: five commands with two undone leave the marker at 2, so indices 3 and 4
                // are removed and the new command becomes index 3.
                RemoveRemaining(_intMarker + 1);

                _lstCommands.Add(cmdRequest);
                _intMarker = _lstCommands.Count - 1;
            }
        }

        public bool CanUndo()
        {
            if (_lstCommands.Count == 0) return false;
            if (_intMarker < 0) return false;

            return true;
        }

        public void Undo()
        {
            if (CanUndo())
            {
                ICommandUndo cmdUndo = _lstCommands[_intMarker];

                // UndoRedo is raised before the undoing event and lowered after the undone event,
                // so handlers of both see it set.
                _cbOwner.UndoRedo = true;
                _cbOwner.OnCommandUndoing(cmdUndo);

                cmdUndo.Undo();
                // The marker drops only after Undo returns, which leaves the undone command as the
                // first redo entry.
                _intMarker--;

                _cbOwner.OnCommandUndone(cmdUndo);
                _cbOwner.UndoRedo = false;
            }
        }

        public bool CanRedo()
        {
            if (_lstCommands.Count == 0) return false;
            if (_intMarker >= (_lstCommands.Count - 1)) return false;

            return true;
        }

        public void Redo()
        {
            if (CanRedo())
            {
                _cbOwner.UndoRedo = true;

                // The marker advances first so that it points at the command being redone, the
                // mirror of Undo.
                _intMarker++;
                ICommandUndo cmdRedo = _lstCommands[_intMarker];

                _cbOwner.OnCommandRedoing(cmdRedo);
                cmdRedo.Redo();
                _cbOwner.OnCommandRedone(cmdRedo);

                _cbOwner.UndoRedo = false;
            }
        }

        public bool Contains(ICommandUndo cmdFind)
        {
            lock (_objLock) return _lstCommands.Contains(cmdFind);
        }

        public void Clear()
        {
            lock (_objLock)
            {
                _lstCommands.Clear();
                _intMarker = -1;
                _intStorageMarker = -1;
            }
        }

        public void SetStorageMarker()
        {
            _intStorageMarker = _intMarker;
        }

        public bool AtStorageMarker()
        {
            // An empty list never counts as at the marker, even though both markers start at -1.
            return _lstCommands.Count > 0 && _intStorageMarker == _intMarker;
        }

        public bool ContainsPersistCommands()
        {
            if (_intStorageMarker == _intMarker) return false;

            // Example: marker 3 and storage marker 1 scan indices 2 to 4, with 4 clamped to Count
            // - 1; a storage marker of int.MinValue clamps the bottom to 0.
            int intBottom = Math.Min(_intMarker + 1, _intStorageMarker + 1);
            int intTop = Math.Max(_intMarker + 1, _intStorageMarker + 1);

            intBottom = Math.Max(intBottom, 0);
            intTop = Math.Min(intTop, _lstCommands.Count - 1);

            for (int i = intBottom; i <= intTop; i++)
                if (_lstCommands[i] is ICommandPersist) return true;

            return false;
        }

        #endregion

        #region Private Method [1]

        private void RemoveRemaining(int intFrom)
        {
            // Push already holds this lock, and Monitor locks are reentrant, so taking it again
            // here does not block.
            lock (_objLock)
            {
                // When the marker is at the end, intFrom equals Count and nothing is removed, so
                // the storage marker stays.
                int intToRemove = _lstCommands.Count - intFrom;

                if (intToRemove > 0)
                {
                    _lstCommands.RemoveRange(intFrom, intToRemove);
                    // A save point among the removed commands can no longer be reached.
                    if (_intStorageMarker >= intFrom) _intStorageMarker = int.MinValue;
                    _lstCommands.TrimExcess();
                }
            }
        }

        #endregion
    }
}
