using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.Architecture.Interface;

namespace DataCompare.Engine.Actions.Interface
{

    /// <summary>
    /// Provides the functionality to run a command action
    /// </summary>
    public interface ICommandAction
    {

        /// <summary>
        /// Provides the zone that the action is associated with.
        /// </summary>
        CommandSide Orientation { get; }

        /// <summary>
        /// Does the action cause a structure change.
        /// </summary>
        bool StructureChange { get; }

        /// <summary>
        /// Does the action require the clipboard to be refreshed.
        /// </summary>
        bool RefreshClipboard { get; }

        /// <summary>
        /// Does the action require the configurations to be refreshed.
        /// </summary>
        bool RefreshConfiguration { get; }

        /// <summary>
        /// Does the action certify the document state.
        /// </summary>
        bool CheckDocument { get; }

        /// <summary>
        /// Does the action cause a major comparison change to the document.
        /// </summary>
        bool CompareChange { get; }

        /// <summary>
        /// Invite all stale find raw data to be released.
        /// </summary>
        bool MemoryClean { get; }

        /// <summary>
        /// The application area to activate once the action finishes.
        /// </summary>
        ActivationArea ActivateArea { get; }

        /// <summary>
        /// The combined refresh areas; each bit matches one of the boolean properties above.
        /// </summary>
        RefreshFlags RefreshFlags { get; }

        /// <summary>
        /// Text to report to the user after the action runs.
        /// </summary>
        string ResultMessage { get; }

        /// <summary>
        /// Severity for ResultMessage.
        /// </summary>
        MessageLevel ResultLevel { get; }

        /// <summary>
        /// Executes a data action within argument context.
        /// </summary>
        /// <param name="context">Context of the data engine that the command is actioned against.</param>
        /// <param name="objParam">The parameter to that action.</param>
        ActionCapture Execute(ActionContext context, object objParam);


    }

    /// <summary>
    /// A command that can also run on a worker, reporting through the given monitor.
    /// </summary>
    public interface ICommandActionAsync : ICommandAction
    {
        /// <summary>
        /// Runs the action with progress and cancellation handled by the monitor.
        /// </summary>
        void ExecuteAsync(ActionContext context, object objParam, IMonitor monitor);
    }


}
