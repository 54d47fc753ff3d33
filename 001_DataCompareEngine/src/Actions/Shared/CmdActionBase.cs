/*
 * Shared base for commands: it holds which side a command targets, which area it activates, and a
 * bitfield of refresh flags that callers read after execution to decide what to update. The
 * boolean properties are views over single bits of that one field, so subclasses set them one at a
 * time while the whole field stays available through RefreshFlags. An action capture copies that
 * field when it is built. Subclasses supply Execute and may leave a message and level describing
 * the result.
 */
using System.Diagnostics.CodeAnalysis;

using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Actions.Shared.Model;

namespace DataCompare.Engine.Actions.Shared
{
    public abstract class CmdActionBase : ICommandAction
    {
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private CommandSide _commandSide = CommandSide.Selected;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private ActivationArea _activationArea = ActivationArea.Grid;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private RefreshFlags _refreshFlags;

        /// <summary>
        /// New commands start with no result message and Information level; Execute implementations
        /// overwrite these to report an outcome.
        /// </summary>
        protected CmdActionBase()
        {
            ResultMessage = null;
            ResultLevel = MessageLevel.Information;
        }

        public CommandSide Orientation
        {
            get { return _commandSide; }
            set { _commandSide = value; }
        }

        public bool StructureChange
        {
            get { return _refreshFlags.HasFlag(RefreshFlags.StructureChange); }

            // Each setter ORs in or masks out only its own bit, so with StructureChange already
            // set, setting CompareChange to true leaves both set, and setting StructureChange to
            // false then leaves only CompareChange.
            protected set
            {
                if (value) _refreshFlags |= RefreshFlags.StructureChange;
                else _refreshFlags &= ~RefreshFlags.StructureChange;
            }
        }
        public bool RefreshClipboard
        {
            get { return _refreshFlags.HasFlag(RefreshFlags.RefreshClipboard); }
            protected set
            {
                if (value) _refreshFlags |= RefreshFlags.RefreshClipboard;
                else _refreshFlags &= ~RefreshFlags.RefreshClipboard;
            }
        }
        public bool RefreshConfiguration
        {
            get { return _refreshFlags.HasFlag(RefreshFlags.RefreshConfiguration); }
            protected set
            {
                if (value) _refreshFlags |= RefreshFlags.RefreshConfiguration;
                else _refreshFlags &= ~RefreshFlags.RefreshConfiguration;
            }
        }
        public bool CheckDocument
        {
            get { return _refreshFlags.HasFlag(RefreshFlags.CheckDocument); }
            protected set
            {
                if (value) _refreshFlags |= RefreshFlags.CheckDocument;
                else _refreshFlags &= ~RefreshFlags.CheckDocument;
            }
        }
        public bool CompareChange
        {
            get { return _refreshFlags.HasFlag(RefreshFlags.CompareChange); }
            protected set
            {
                if (value) _refreshFlags |= RefreshFlags.CompareChange;
                else _refreshFlags &= ~RefreshFlags.CompareChange;
            }
        }
        public bool MemoryClean
        {
            get { return _refreshFlags.HasFlag(RefreshFlags.MemoryClean); }
            protected set
            {
                if (value) _refreshFlags |= RefreshFlags.MemoryClean;
                else _refreshFlags &= ~RefreshFlags.MemoryClean;
            }
        }

        public ActivationArea ActivateArea { get { return _activationArea; } protected set { _activationArea = value; } }

        /// <summary>
        /// Setting this replaces every flag at once, including those set through the boolean
        /// properties.
        /// </summary>
        public RefreshFlags RefreshFlags { get { return _refreshFlags; }  protected set { _refreshFlags = value; } }
        public string ResultMessage { get; protected set; }
        public MessageLevel ResultLevel { get; protected set; }

        public abstract ActionCapture Execute(ActionContext context, object objParam);
    }
}
