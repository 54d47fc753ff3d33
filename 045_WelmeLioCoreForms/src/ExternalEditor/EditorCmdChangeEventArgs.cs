using System;

namespace WelmeLio.Core.Forms.ExternalEditor
{
    /// <summary>
    /// Carries the kind of change and the index it applies to. Reset uses -1 because the whole list
    /// has to be rebuilt.
    /// </summary>
    public class EditorCmdChangeEventArgs
    {
        private readonly EditorCmdChangeType _ctChange;
        private readonly int _nIndex;

        /// <summary>
        /// Initializes the EditorCmdChangeEventArgs with the type of change and -1 for the index
        /// Should be used for types of calls that REALLY cause basically a refresh to whats there
        /// </summary>
        /// <param name="ctChange">The type of change that occurred</param>
        public EditorCmdChangeEventArgs(EditorCmdChangeType ctChange)
            : this(ctChange, -1)
        {
        }

        /// <summary>
        /// Initializes the EditorCmdChangeEventArgs with the specified change type and index.
        /// </summary>
        /// <param name="ctChange">The type of change that occurred</param>
        /// <param name="nIndex">The index of the change, -1 if the index is unknown (ie Reset or Clear)</param>
        public EditorCmdChangeEventArgs(EditorCmdChangeType ctChange, int nIndex)
        {
            _ctChange = ctChange;
            _nIndex = nIndex;
        }

        /// <summary>
        /// Gets the type of change for this change event
        /// </summary>
        public EditorCmdChangeType Change { get { return _ctChange; } }

        /// <summary>
        /// Gets the index of change for this change event (-1 if not applicable)
        /// </summary>
        public int Index { get { return _nIndex; } }
    }
}
