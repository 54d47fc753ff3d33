using System;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure.Events
{
    /// <summary>
    /// Carries the command being undone or redone.
    /// </summary>
    public class CommandUndoEventArgs : EventArgs
    {
        private readonly ICommandUndo _icCommand;

        public CommandUndoEventArgs(ICommandUndo icCommand)
        {
            _icCommand = icCommand;
        }

        public ICommandUndo Command => _icCommand;
    }
}
