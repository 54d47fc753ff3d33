using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure.Commands
{
    /// <summary>
    /// Replaces every match; the first parameter is the search instance. Targets register a derived class for it, which does the work for their control.
    /// </summary>
    public abstract class CmdReplaceAll : ICommandUndo
    {
        public abstract bool Execute(ITarget target, object[] aobjParams);

        public abstract void Undo();

        public abstract void Redo();
    }
}
