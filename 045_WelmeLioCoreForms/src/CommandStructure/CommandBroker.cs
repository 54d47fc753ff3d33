/*
 * Routes command requests from keys, controls and code to the target that handles them, runs the
 * command, and records undoable ones. Each Execute overload looks up a target entry by command
 * type; if none is found nothing runs and false is returned. Otherwise the Executing flag is
 * raised and a command instance is prepared, except when the caller passes a ready instance. The
 * executing event fires, the command runs against the target, and a successful run goes through
 * the undo check. The flag is cleared in a finally block and the executed event fires afterwards.
 */
using System;
using System.Windows.Forms;

using WelmeLio.Core.Forms.CommandStructure.Events;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure
{
    public class CommandBroker
    {
        /// <summary>
        /// Until a caller sets Loading to false, every event raiser and UpdateControls return
        /// early; Execute itself still runs commands during that time.
        /// </summary>
        private bool _bLoading = true;

        private readonly System.Windows.Forms.Form _frmHost;

        private readonly SourceKeyCollection _sourceKeys;
        private readonly SourceControlCollection _sourceControls;
        private readonly TargetCollection _tcTargets;

        private readonly CommandCache _ccCommands;

        private readonly CommandList _clUndoStack;

        /// <summary>
        /// True only while a command is being prepared and run (set before PrepareCommand, cleared
        /// in finally), so UpdateControls skips refreshing controls in that span.
        /// </summary>
        private bool _bExecuting;
        /// <summary>
        /// Exposed through UndoRedo; only code inside the assembly can set it.
        /// </summary>
        private bool _bUndoRedo;

        public CommandBroker(Form frmHost)
        {
            _frmHost = frmHost;

            // Every collection, the cache and the undo list get this broker as their parent.
            _sourceKeys = new SourceKeyCollection(this);
            _sourceControls = new SourceControlCollection(this);
            _tcTargets = new TargetCollection(this);

            _ccCommands = new CommandCache(this);

            _clUndoStack = new CommandList(this);
        }

        public Form HostForm
        {
            get { return _frmHost; }
        }

        public SourceKeyCollection SourceKeys
        {
            get { return _sourceKeys; }
        }

        public SourceControlCollection SourceControls
        {
            get { return _sourceControls; }
        }

        public TargetCollection Targets
        {
            get { return _tcTargets; }
        }

        public CommandList UndoStack
        {
            get { return _clUndoStack; }
        }

        internal CommandCache Cache
        {
            get { return _ccCommands; }
        }

        public bool Loading
        {
            get { return _bLoading; }
            set { _bLoading = value; }
        }

        public bool Executing
        {
            get { return _bExecuting; }
        }

        public bool UndoRedo
        {
            get { return _bUndoRedo; }
            internal set { _bUndoRedo = value; }
        }

        /// <summary>
        /// Skips while loading or executing; otherwise each registered source control gets Enabled
        /// and Checked from the targets. With bForceDisable true every control is disabled, but
        /// Checked still follows the command state.
        /// </summary>
        public void UpdateControls(bool bForceDisable)
        {
            if (_bLoading || _bExecuting)
                return;

            _sourceControls.UpdateControls(_tcTargets, bForceDisable);
        }

        /// <summary>
        /// Resets every collection, including cached command metadata and the undo stack, so all
        /// sources and targets must be registered again afterwards.
        /// </summary>
        public void Clear()
        {
            _sourceKeys.Clear();
            _sourceControls.Clear();

            _tcTargets.Clear();

            _ccCommands.Clear();

            _clUndoStack.Clear();
        }

        /// <summary>
        /// The cast to the delegate type selects the initializer overload with no initializer
        /// instead of the params overload.
        /// </summary>
        public bool Execute(Type tpyCommand)
        {
            return Execute(tpyCommand, (InitializeCommandDelegate)null);
        }

        /// <summary>
        /// The params reach both the executing event and the command's Execute, but the executed
        /// event receives null for them.
        /// </summary>
        public bool Execute(Type tpyCommand, params object[] aobjParams)
        {
            bool bExecuted = false;
            ICommand icCommand = null;

            // A null entry means no registered target handles this command type, so false is
            // returned and no event is raised.
            TargetCollection.TargetEntry tgeTarget = _tcTargets.FindCommandTarget(tpyCommand);

            if (tgeTarget != null)
            {
                _bExecuting = true;
                try
                {
                    icCommand = tgeTarget.PrepareCommand();

                    OnCommandExecuting(icCommand, aobjParams);

                    // Only a true result counts as executed and can reach the undo stack.
                    if (icCommand.Execute(tgeTarget.Target, aobjParams))
                    {
                        ProcessUndoCommand(tgeTarget.Target, icCommand);

                        bExecuted = true;
                    }
                }
                finally
                {
                    // Cleared even if preparing or running the command throws; the exception then
                    // propagates and CommandExecuted is not raised.
                    _bExecuting = false;
                }

                OnCommandExecuted(icCommand, null);
            }

            return bExecuted;
        }

        /// <summary>
        /// The initializer, when given, runs on the freshly prepared command before the executing
        /// event, so handlers see the initialized instance; the command runs with null params.
        /// </summary>
        public bool Execute(Type tpyCommand, InitializeCommandDelegate delInitialize)
        {
            bool bExecuted = false;
            ICommand icCommand = null;

            TargetCollection.TargetEntry tgeTarget = _tcTargets.FindCommandTarget(tpyCommand);

            if (tgeTarget != null)
            {
                _bExecuting = true;
                try
                {
                    icCommand = tgeTarget.PrepareCommand();

                    if (delInitialize != null)
                    {
                        delInitialize(icCommand);
                    }

                    OnCommandExecuting(icCommand, null);

                    if (icCommand.Execute(tgeTarget.Target, null))
                    {
                        ProcessUndoCommand(tgeTarget.Target, icCommand);

                        bExecuted = true;
                    }
                }
                finally
                {
                    _bExecuting = false;
                }

                OnCommandExecuted(icCommand, null);
            }

            return bExecuted;
        }

        public bool Execute(ICommand cmdExec)
        {
            return Execute(cmdExec, null);
        }

        /// <summary>
        /// Runs the caller's own instance without preparing a new one; the target is looked up by
        /// the instance's runtime type.
        /// </summary>
        public bool Execute(ICommand cmdExec, object[] aobjParams)
        {
            bool bExecuted = false;

            TargetCollection.TargetEntry tgeTarget = _tcTargets.FindCommandTarget(cmdExec.GetType());

            if (tgeTarget != null)
            {
                _bExecuting = true;
                try
                {
                    OnCommandExecuting(cmdExec, aobjParams);

                    if (cmdExec.Execute(tgeTarget.Target, aobjParams))
                    {
                        ProcessUndoCommand(tgeTarget.Target, cmdExec);

                        bExecuted = true;
                    }
                }
                finally
                {
                    _bExecuting = false;
                }

                OnCommandExecuted(cmdExec, null);
            }

            return bExecuted;
        }

        /// <summary>
        /// Virtual and protected internal so derived brokers can extend it; an override that skips
        /// the base call stops the event from firing.
        /// </summary>
        protected internal virtual void OnCommandExecuting(ICommand icCommand, object[] aobjParams)
        {
            if (_bLoading)
                return;

            if (_evtCommandExecuting != null)
            {
                _evtCommandExecuting(this, new CommandExecuteEventArgs(icCommand, aobjParams));
            }
        }

        public event CommandExecuteEventHandler CommandExecuting
        {
            add { _evtCommandExecuting += value; }
            remove { _evtCommandExecuting -= value; }
        }

        protected internal virtual void OnCommandExecuted(ICommand icCommand, object[] aobjParams)
        {
            if (_bLoading)
                return;

            if (_evtCommandExecuted != null)
            {
                _evtCommandExecuted(this, new CommandExecuteEventArgs(icCommand, aobjParams));
            }
        }

        public event CommandExecuteEventHandler CommandExecuted
        {
            add { _evtCommandExecuted += value; }
            remove { _evtCommandExecuted -= value; }
        }

        /// <summary>
        /// Nothing in this class calls the undo and redo raisers; they are reachable from derived
        /// classes and from the rest of the assembly.
        /// </summary>
        protected internal virtual void OnCommandUndoing(ICommandUndo icCommand)
        {
            if (_bLoading)
                return;

            if (_evtCommandUndoing != null)
            {
                _evtCommandUndoing(this, new CommandUndoEventArgs(icCommand));
            }
        }

        public event CommandUndoEventHandler CommandUndoing
        {
            add { _evtCommandUndoing += value; }
            remove { _evtCommandUndoing -= value; }
        }

        protected internal virtual void OnCommandUndone(ICommandUndo icCommand)
        {
            if (_bLoading)
                return;

            if (_evtCommandUndone != null)
            {
                _evtCommandUndone(this, new CommandUndoEventArgs(icCommand));
            }
        }

        public event CommandUndoEventHandler CommandUndone
        {
            add { _evtCommandUndone += value; }
            remove { _evtCommandUndone -= value; }
        }

        protected internal virtual void OnCommandRedoing(ICommandUndo icCommand)
        {
            if (_bLoading)
                return;

            if (_evtCommandRedoing != null)
            {
                _evtCommandRedoing(this, new CommandUndoEventArgs(icCommand));
            }
        }

        public event CommandUndoEventHandler CommandRedoing
        {
            add { _evtCommandRedoing += value; }
            remove { _evtCommandRedoing -= value; }
        }

        protected internal virtual void OnCommandRedone(ICommandUndo icCommand)
        {
            if (_bLoading)
                return;

            if (_evtCommandRedone != null)
            {
                _evtCommandRedone(this, new CommandUndoEventArgs(icCommand));
            }
        }

        public event CommandUndoEventHandler CommandRedone
        {
            add { _evtCommandRedone += value; }
            remove { _evtCommandRedone -= value; }
        }

        /// <summary>
        /// Backing delegates for the explicit event accessors above; each stays null while no
        /// handler is attached, which the raisers check.
        /// </summary>
        private event CommandExecuteEventHandler _evtCommandExecuting;
        private event CommandExecuteEventHandler _evtCommandExecuted;

        private event CommandUndoEventHandler _evtCommandUndoing;
        private event CommandUndoEventHandler _evtCommandUndone;

        private event CommandUndoEventHandler _evtCommandRedoing;
        private event CommandUndoEventHandler _evtCommandRedone;

        /// <summary>
        /// Entry point for registered keys and controls: the source supplies the command type, an
        /// initializer hook and the parameters for the command.
        /// </summary>
        internal bool Execute(ISourceEntry srcCaller)
        {
            bool bExecuted = false;

            TargetCollection.TargetEntry tgeTarget = _tcTargets.FindCommandTarget(srcCaller.CommandType);

            if (tgeTarget != null)
            {
                _bExecuting = true;
                ICommand icCommand;
                try
                {
                    icCommand = tgeTarget.PrepareCommand();

                    // if available, run the code to initialize the command
                    srcCaller.InitializeCommand(icCommand);

                    OnCommandExecuting(icCommand, null);

                    // Params come from the source entry, while the executing event receives null
                    // for them.
                    if (icCommand.Execute(tgeTarget.Target, srcCaller.Params))
                    {
                        ProcessUndoCommand(tgeTarget.Target, icCommand);

                        bExecuted = true;
                    }
                }
                finally
                {
                    _bExecuting = false;
                }

                // icCommand is assigned by this point because an exception from PrepareCommand
                // leaves the method before reaching it.
                OnCommandExecuted(icCommand, null);
            }

            return bExecuted;
        }

        /// <summary>
        /// Pushes onto the broker's undo stack only when the command implements ICommandUndo and
        /// the target does not report its own undo handling; otherwise nothing is recorded.
        /// </summary>
        private void ProcessUndoCommand(ITarget target, ICommand cmdExec)
        {
            if (!target.HasInternalUndo)
            {
                ICommandUndo icuUndoCommand = cmdExec as ICommandUndo;
                if (icuUndoCommand != null)
                {
                    _clUndoStack.Push(icuUndoCommand);
                }
            }
        }
    }

}
