using WelmeLio.Core.ActionUndoStructure.Events;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure;

/// <summary>
/// Action Undo Broker Manages undos
/// </summary>
public class ActionUndoBroker
{
    /// <summary>
    /// Created once in the constructor and passed this broker, so the list can raise the broker's
    /// undo and redo notifications.
    /// </summary>
    private readonly ActionUndoList _actionUndoList;
    /// <summary>
    /// Is an undo / redo currently in progress
    /// </summary>
    private bool _bUndoRedo;

// ReSharper disable InconsistentNaming
    private event ActionUndoEventHandler? _evtActionUndoing;
    /// <summary>
    /// The four events sit behind explicit add and remove accessors, so subscribers attach through
    /// the public events and only this class raises them.
    /// </summary>
    private event ActionUndoEventHandler? _evtActionUndone;
    private event ActionUndoEventHandler? _evtActionRedoing;
    private event ActionUndoEventHandler? _evtActionRedone;
// ReSharper restore InconsistentNaming

    private bool _bLoading = true;

    /// <summary>
    /// Contructor
    /// </summary>
    public ActionUndoBroker()
    {
        // The list keeps a reference back to this broker, so the two share one lifetime.
        _actionUndoList = new ActionUndoList(this);
    }

    /// <summary>
    /// Get list of actions currently held
    /// </summary>
    public ActionUndoList UndoStack { get { return _actionUndoList; } }


    /// <summary>
    /// Gets or Sets the Loading Flag
    /// </summary>
    public bool Loading { get { return _bLoading; } set { _bLoading = value; } }

    /// <summary>
    /// Get if there is a undo / redo currently being processed
    /// </summary>
    public bool UndoRedo { get { return _bUndoRedo; } internal set { _bUndoRedo = value; } }

    /// <summary>
    /// Discard all undo data
    /// </summary>
    public void Clear()
    {
        // Clearing also resets the list's markers to -1, so CanUndo and CanRedo both become false.
        _actionUndoList.Clear();
    }

	/// <summary>
	/// Even Handler for the event just before an undo
	/// </summary>
	/// <param name="icAction"></param>
	protected internal virtual void OnActionUndoing(IActionUndo icAction)
	{
		// Loading starts as true, so no notification is raised until the caller sets Loading to
		// false, even though the undo itself still runs.
		if(_bLoading) return;
			
		_evtActionUndoing?.Invoke(this, new ActionUndoEventArgs(icAction));
	}

    /// <summary>
    /// Event to notify of an undo
    /// </summary>
	public event ActionUndoEventHandler ActionUndoing { add { _evtActionUndoing += value; } remove { _evtActionUndoing -= value; } }

	/// <summary>
	/// Event Handler for the event just after an undo
	/// </summary>
	/// <param name="icAction"></param>
	protected internal virtual void OnActionUndone(IActionUndo icAction)
	{
		// Same Loading check as OnActionUndoing, so the before and after events are suppressed
		// together.
		if(_bLoading) return;
			
		_evtActionUndone?.Invoke(this, new ActionUndoEventArgs(icAction));
	}

    /// <summary>
    /// Event to notify of an undo
    /// </summary>
    public event ActionUndoEventHandler ActionUndone {add {_evtActionUndone += value;} remove {_evtActionUndone -= value;}}


    /// <summary>
	/// Event Handler for the event just before an redo
    /// </summary>
    /// <param name="icAction"></param>
    protected internal virtual void OnActionRedoing(IActionUndo icAction)
    {
        // While loading, redo notifications are suppressed but the redo still happens.
        if(_bLoading) return;
			
        _evtActionRedoing?.Invoke(this, new ActionUndoEventArgs(icAction));
    }

    /// <summary>
    /// Event to notify of an redo about to happen
    /// </summary>
    public event ActionUndoEventHandler ActionRedoing {add {_evtActionRedoing += value;} remove {_evtActionRedoing -= value;}}

    /// <summary>
    /// Event Handler for the event just after an redo
    /// </summary>
    /// <param name="icAction"></param>
    protected internal virtual void OnActionRedone(IActionUndo icAction)
    {
        // Matches the Loading check in OnActionRedoing so redo events always come in pairs or not
        // at all.
        if(_bLoading) return;
			
        _evtActionRedone?.Invoke(this, new ActionUndoEventArgs(icAction));
    }

    /// <summary>
    /// Event to notify of an redo
    /// </summary>
    public event ActionUndoEventHandler ActionRedone {add {_evtActionRedone += value;} remove {_evtActionRedone -= value;}}
}
