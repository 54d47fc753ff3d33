using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure.Commands
{
    /// <summary>
    /// Cuts the selection to the clipboard. Targets register a derived class for it, which does the work for their control.
    /// </summary>
    public abstract class CmdCut : ICommandUndo
    {
        public abstract bool Execute(ITarget target, object[] aobjParams);

        public abstract void Undo();

        public abstract void Redo();
    }
}
