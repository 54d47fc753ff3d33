using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Operation.Events;
using DataTools.Engine.Operation.Interface;

namespace DataTools.Engine.Operation.Definition.Shared
{
    /// <summary>
    /// An operation on one source text table written to an output file; every change to it or to
    /// its parts is raised as OperationChange, and its own values as PropertyChanged.
    /// </summary>
    public abstract class OperationDefinition_Base : INotifyPropertyChanged
    {
        private string _fileNameSource = string.Empty;
        private string _fileNameOutput = string.Empty;

        protected OperationDefinition_Base()
        {
            DelimitersSourceSource = new TextFileDelimeters();
            DelimitersSourceSource.SetOwner(this);
            DelimetersOutput = new TextFileDelimeters();
            DelimetersOutput.SetOwner(this);
        }

        public event OperationChangeEventHandler OperationChange;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract string Name { get; }

        public string FileNameSource { get => _fileNameSource; set => SetAndNotify(ref _fileNameSource, value); }

        public string FileNameOutput { get => _fileNameOutput; set => SetAndNotify(ref _fileNameOutput, value); }

        public TextFileDelimeters DelimitersSourceSource { get; }

        public TextFileDelimeters DelimetersOutput { get; }

        /// <summary>
        /// A source that exists and an output that is set and is not the source.
        /// </summary>
        public virtual bool CanExecute()
        {
            if (string.IsNullOrEmpty(_fileNameSource) || !File.Exists(_fileNameSource))
                return false;
            if (string.IsNullOrEmpty(_fileNameOutput))
                return false;
            return !string.Equals(_fileNameSource, _fileNameOutput, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// The executor running this operation as it stands now; profiles are found by extension.
        /// </summary>
        public abstract IOperationExecutor CreateExecutor(Func<string, DataProfile> resolveProfile);

        internal void RaiseOperationChange(OperationChangeAction action, object item, string propertyName)
        {
            OperationChange?.Invoke(this, new OperationChangeEventArgs(action, item, propertyName));
        }

        protected bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            RaiseOperationChange(OperationChangeAction.PropertyChanging, this, propertyName);
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            RaiseOperationChange(OperationChangeAction.PropertyChanged, this, propertyName);
            return true;
        }

        protected T Own<T>(T element) where T : OperationElement
        {
            element?.SetOwner(this);
            return element;
        }
    }
}
