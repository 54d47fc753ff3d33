using System;

namespace DataCompare.Engine.Document.Events
{
    /// <summary>
    /// What changed in a document.
    /// </summary>
    public class DocumentChangeEventArgs : EventArgs
    {
        public DocumentChangeEventArgs(DocumentChangeAction action)
        {
            Action = action;
        }

        public DocumentChangeAction Action { get; }
    }
}
