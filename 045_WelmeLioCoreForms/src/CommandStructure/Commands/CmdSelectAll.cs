using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure.Commands
{
    /// <summary>
    /// Selects everything in the target. Targets register a derived class for it, which does the work for their control.
    /// </summary>
    public abstract class CmdSelectAll : ICommand
    {
        public abstract bool Execute(ITarget target, object[] aobjParams);
    }
}
