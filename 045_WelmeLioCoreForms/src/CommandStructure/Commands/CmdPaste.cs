using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure.Commands
{
    /// <summary>
    /// Pastes the clipboard into the target. Targets register a derived class for it, which does the work for their control.
    /// </summary>
    public abstract class CmdPaste : ICommandUndo
    {
        public abstract bool Execute(ITarget target, object[] aobjParams);

        public abstract void Undo();

        public abstract void Redo();
    }
}
