using DataTools.Engine.Operation.Definition.Shared;
using System;

namespace DataTools.Engine.Operation.Events
{
    public enum OperationChangeAction
    {
        PropertyChanging,
        PropertyChanged,
        CollectionChanged,
    }

    public delegate void OperationChangeEventHandler(OperationDefinition_Base sender, OperationChangeEventArgs args);

    /// <summary>
    /// A change somewhere in an operation: the element changed (the definition itself or one of its
    /// parts) and the property or collection name.
    /// </summary>
    public class OperationChangeEventArgs : EventArgs
    {
        public OperationChangeEventArgs(OperationChangeAction action, object item, string propertyName)
        {
            Action = action;
            Item = item;
            PropertyName = propertyName;
        }

        public OperationChangeAction Action { get; }
        public object Item { get; }
        public string PropertyName { get; }
    }
}
