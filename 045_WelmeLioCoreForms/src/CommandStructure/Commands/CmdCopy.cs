using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure.Commands
{
    /// <summary>
    /// Copies the selection to the clipboard. Targets register a derived class for it, which does the work for their control.
    /// </summary>
    public abstract class CmdCopy : ICommand
    {
        public abstract bool Execute(ITarget target, object[] aobjParams);
    }
}
