using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Input;

namespace WelmeLio.Core.MVVM.Helper {
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/system.windows.input.icommand(v=vs.110).aspx
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand {

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/system.windows.input.icommand(v=vs.110).aspx
        /// Occurs when changes affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            // Forwarded to CommandManager.RequerySuggested, so WPF requeries CanExecute on its own
            // input events. RequerySuggested holds handlers weakly, so subscribers must keep their
            // own reference to the handler.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        /// <summary>
        /// Initializes a new instance of the RelayCommand class.
        /// </summary>
        public RelayCommand(Action<object> execute)
            : this(execute, null) { }

        /// <summary>
        /// Initializes a new instance of the RelayCommand class.
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute) {
            // execute is required, while canExecute may be null.
            if (execute == null) {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/system.windows.input.icommand.canexecute(v=vs.110).aspx
        /// Defines the method that determines
        /// whether the command can execute in its 
        /// current state.
        /// </summary>
        [DebuggerStepThrough]
        public bool CanExecute(object parameters) {
            // A null predicate means the command can always execute, whatever the parameter.
            return _canExecute == null || _canExecute.Invoke(parameters);
        }

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/system.windows.input.icommand.execute(v=vs.110).aspx
        /// Defines the method to be called when the command is 
        /// invoked.
        /// </summary>
        public void Execute(object parameters) {
            // The parameter is passed on unchanged, so the delegate must handle null and any type
            // the binding supplies.
            _execute.Invoke(parameters);
        }
    }
}
