/*
 * Immutable message pairing a command action with an execution type, both fixed by the constructor
 * and only readable afterwards.
 */
namespace DataCompare.WPFGUI.Messages {
    using DataCompare.Engine.Actions.Interface;
    using DataCompare.WPFGUI.Messages.Constant;

    public class MsgActionExecution {
        private readonly ICommandAction _commandAction;
        private readonly ExecutionType _execution;
        
        public ICommandAction CommandAction {
            get { return _commandAction; }
        }

        public ExecutionType Execution {
            get { return _execution; }
        }

        /// <summary>
        /// Both values are stored exactly as given, with no null check.
        /// </summary>
        public MsgActionExecution(ICommandAction commandAction, ExecutionType execution) {
            _commandAction = commandAction;
            _execution = execution;
        }
    }
}
