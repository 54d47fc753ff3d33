using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure.Events;

/// <summary>
/// Event Delegate for Broker Actions
/// </summary>
/// <param name="sender"></param>
/// <param name="e"></param>
public delegate void ActionUndoEventHandler(ActionUndoBroker sender, ActionUndoEventArgs e);


/// <summary>
/// EventArgs for broker Events
/// </summary>
public class ActionUndoEventArgs
{
    /// <summary>
    /// Set only through the internal constructor, so only this library creates these arguments.
    /// </summary>
    private readonly IActionUndo _icAction;

    internal ActionUndoEventArgs(IActionUndo icAction)
    {
        _icAction = icAction;
    }

    /// <summary>
    /// The action that is been undone or redone
    /// </summary>
    public IActionUndo Action { get { return _icAction; } }
}
