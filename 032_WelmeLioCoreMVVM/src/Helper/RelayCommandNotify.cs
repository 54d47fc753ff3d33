/*
 * Wraps a delegate as a WPF command that reports each run to a monitor: Execute calls the monitor
 * before and after the action, while enabling depends on the optional predicate and on WPF's
 * CommandManager requery.
 */
namespace WelmeLio.Core.MVVM.Helper
{
   using System;
   using System.Windows.Input;
   using Interface;

   public class RelayCommandNotify : ICommand
   {
      #region Readonly & Static Fields

      private readonly Action<object> _execute;
      private readonly Predicate<object> _canExecute;
      private readonly ICommandMonitor _commandMonitor;

      #endregion

      #region Constructors

      /// <summary>
      /// Creates a new command.
      /// </summary>
      /// <param name="execute">The execution logic.</param>
      /// <exception cref="ArgumentNullException">If the execute argument is null.</exception>
      public RelayCommandNotify(Action<object> execute, ICommandMonitor commandMonitor)
          : this(execute, null, commandMonitor)
      {
      }
      /// <summary>
      /// Creates a new command.
      /// </summary>
      /// <param name="execute">The execution logic.</param>
      /// <param name="canExecute">The execution status logic.</param>
      /// <exception cref="ArgumentNullException">If the execute argument is null.</exception>
      public RelayCommandNotify(Action<object> execute, Predicate<object> canExecute, ICommandMonitor commandMonitor)
      {
         if (execute == null)
         {
            throw new ArgumentNullException("execute");
         }
         _execute = execute;
         _canExecute = canExecute;
         // The monitor is stored as given and is called twice on every Execute.
         _commandMonitor = commandMonitor;
      }

      #endregion

      #region ICommand Members

      [System.Diagnostics.DebuggerStepThrough]
      public bool CanExecute(object parameters)
      {
         // A missing predicate means the command is always enabled, whatever the parameter.
         return _canExecute == null ? true : _canExecute(parameters);
      }

      /// <summary>
      /// Handlers go to CommandManager.RequerySuggested, so WPF decides when CanExecute is queried
      /// again; this class never raises the event itself.
      /// </summary>
      public event EventHandler CanExecuteChanged
      {
         add
         {
            System.Windows.Input.CommandManager.RequerySuggested += value;
         }
         remove
         {
            System.Windows.Input.CommandManager.RequerySuggested -= value;
         }
      }

      public void Execute(object parameters)
      {
         // The monitor calls bracket the action; if the action throws, CommandExecuted is not
         // reached.
         _commandMonitor.CommandExecuting(this);
         _execute(parameters);
         _commandMonitor.CommandExecuted(this);
      }

      #endregion

   }
}
