using System;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure.Events
{
    /// <summary>
    /// Carries the command being executed and the parameters it was given (null when none).
    /// </summary>
    public class CommandExecuteEventArgs : EventArgs
    {
        private readonly ICommand _icCommand;
        private readonly object[] _aobjParams;

        public CommandExecuteEventArgs(ICommand icCommand, object[] aobjParams)
        {
            _icCommand = icCommand;
            _aobjParams = aobjParams;
        }

        public ICommand Command => _icCommand;

        public object[] Params => _aobjParams;
    }
}
