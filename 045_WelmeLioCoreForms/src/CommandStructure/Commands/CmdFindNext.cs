using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure.Commands
{
    /// <summary>
    /// Finds the next match of the search dialog's text; the first parameter is the search instance. Targets register a derived class for it, which does the work for their control.
    /// </summary>
    public abstract class CmdFindNext : ICommand
    {
        public abstract bool Execute(ITarget target, object[] aobjParams);
    }
}
