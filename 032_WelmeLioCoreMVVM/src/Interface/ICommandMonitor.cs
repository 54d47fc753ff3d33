/*
 * Receives notifications just before and just after a command runs its action.
 */
namespace WelmeLio.Core.MVVM.Interface
{
   using System.Windows.Input;

   public interface ICommandMonitor
   {
      void CommandExecuting(ICommand command);
      void CommandExecuted(ICommand command);
   }

}
