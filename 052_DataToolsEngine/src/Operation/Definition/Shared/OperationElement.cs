using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DataTools.Engine.Operation.Events;

namespace DataTools.Engine.Operation.Definition.Shared
{
    /// <summary>
    /// A part of an operation (delimiters, bucket, column value ...): raises PropertyChanged and
    /// tells the operation holding it, through its container or owner, that a value changed.
    /// </summary>
    public abstract class OperationElement : INotifyPropertyChanged, ICloneable
    {
        private IOperationContainer _container;
        private OperationDefinition_Base _owner;

        public event PropertyChangedEventHandler PropertyChanged;

        public IOperationContainer GetContainer() => _container;

        public OperationDefinition_Base GetOperation() => _owner ?? _container?.GetOperation();

        internal void SetContainer(IOperationContainer container) => _container = container;

        internal void SetOwner(OperationDefinition_Base owner) => _owner = owner;

        /// <summary>
        /// A copy of the element's values, so a run keeps the settings it was started with; an
        /// element holding a list copies the list's elements too.
        /// </summary>
        public virtual object Clone() => MemberwiseClone();

        protected bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            GetOperation()?.RaiseOperationChange(OperationChangeAction.PropertyChanging, this, propertyName);
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            GetOperation()?.RaiseOperationChange(OperationChangeAction.PropertyChanged, this, propertyName);
            return true;
        }
    }
}
