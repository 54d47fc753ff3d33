using System.Collections.Generic;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure;

/// <summary>
/// List of undo / redo actions
/// </summary>
public class ActionUndoList : IActionContainer
{
    private readonly ActionUndoBroker _actionUndoBroker;
    private readonly List<IActionUndo> _lstActions;
    /// <summary>
    /// Index of the last applied action; -1 means nothing is left to undo. Entries after it are the
    /// redo history.
    /// </summary>
    private int _intMarker = -1;
    /// <summary>
    /// Starts at -1 along with the marker, so a new list counts as at the storage marker and its
    /// first push is never merged.
    /// </summary>
    private int _intStorageMarker = -1;

    internal ActionUndoList(ActionUndoBroker actionUndoBroker)
    {
        _actionUndoBroker = actionUndoBroker;
        _lstActions = new List<IActionUndo>();
    }


    /// <summary>
    /// Number of actions current in list
    /// </summary>
    public int Count { get { return _lstActions.Count; } }

    /// <summary>
    /// Current Action Undo Marker point
    /// </summary>
    public IActionUndo? Marker { get { if (_intMarker < 0 || _intMarker >= _lstActions.Count) return null; return _lstActions[_intMarker]; } }

    /// <summary>
    /// Add new action to list
    /// </summary>
    /// <param name="cmdRequest"></param>
    public void Push(IActionUndo cmdRequest)
    {
        // A new action drops every redo entry after the marker. With 5 actions and the marker at
        // 2, indexes 3 and 4 are removed.
        RemoveRemaining(_intMarker + 1); 
        // When the action merges into the current one, nothing is added and the marker does not
        // move.
        if (!ConsolidateAction(cmdRequest))
        {
            _lstActions.Add(cmdRequest);
            _intMarker = _lstActions.Count - 1;
        }
    }


    /// <summary>
    /// Check if undo is possible
    /// </summary>
    /// <returns></returns>
    public bool CanUndo()
    {
        if (_lstActions.Count == 0) return false;
        if (_intMarker < 0) return false;

        return true;
    }

    /// <summary>
    /// Perform an Undo
    /// </summary>
    public void Undo()
    {
        if (CanUndo())
        {
            IActionUndo icAction = _lstActions[_intMarker];
            // UndoRedo stays true from before the Undoing event until after the Undone event, so
            // handlers can tell a history step from a user edit.
            _actionUndoBroker.UndoRedo = true;
            _actionUndoBroker.OnActionUndoing(icAction);

            // The marker moves before the action runs, so code reacting to the undo already sees
            // the new position.
            _intMarker--;
            // If Undo throws, the marker has already moved, UndoRedo stays true and Undone is
            // never raised.
            icAction.Undo();

            _actionUndoBroker.OnActionUndone(icAction);
            _actionUndoBroker.UndoRedo = false;
        }
    }

    /// <summary>
    /// Get the undo action to be performed
	/// <para>WARNING: Directly performing the action will not broadcast the change being made in the event the action is undone.</para>
	/// <para>Use Undo instead to keep everything in sync</para>
    /// </summary>
    /// <returns></returns>
    public IActionUndo? UndoAction()
    {
        if (CanUndo()) return _lstActions[_intMarker];
        return null;
    }

    /// <summary>
    /// Check if redo is possible
    /// </summary>
    /// <returns></returns>
    public bool CanRedo()
    {
        if (_lstActions.Count == 0) return false;
        // Redo is possible only while entries remain after the marker; with 3 actions the marker
        // must be 1 or less.
        if (_intMarker >= _lstActions.Count - 1) return false;
     
        return true;
    }

    /// <summary>
    /// Perform a redo
    /// </summary>
    public void Redo()
    {
        if (CanRedo())
        {
             // The next redo entry is the one just after the marker, which is the entry the last
             // undo stepped back over.
             IActionUndo icAction = _lstActions[_intMarker + 1];
            _actionUndoBroker.UndoRedo = true;
            _actionUndoBroker.OnActionRedoing(icAction);
            _intMarker++;

            icAction.Redo();


            _actionUndoBroker.OnActionRedone(icAction);
            _actionUndoBroker.UndoRedo = false;
        }
    }

    /// <summary>
    /// Get the redo to be performed
    /// <para>WARNING: Directly performing the action will not broadcast the change being made in the event the action is not redone.</para>
	/// <para>Use Redo instead to keep everything in sync</para>
    /// </summary>
    /// <returns></returns>
    public IActionUndo? RedoAction()
    {
        if(CanRedo()) return _lstActions[_intMarker + 1];
        return null;
    }

    /// <summary>
    /// Search the list if an Action exist in the list and is yet to be undone
    /// </summary>
    /// <param name="cmdFind"></param>
    /// <returns></returns>
    public bool Contains(IActionUndo cmdFind)
    {
        
        // Searches the whole list, including entries after the marker that have been undone but
        // not yet discarded.
        return _lstActions.Contains(cmdFind);
    }

	/// <summary>
	/// Clears all actions from the list
	/// </summary>
	public void Clear()
	{
        _lstActions.Clear();
        _intMarker = -1;
        _intStorageMarker = -1;
    }


	/// <summary>
	/// Set the current marker the the storage marker.
	/// <para>Adding an action while at this marker will not consolidate the action the previous action applied to the list</para>
	/// </summary>
	public void SetStorageMarker()
	{
        // Saving the marker here stops the next push from merging into the action current at the
        // time of the save.
        _intStorageMarker = _intMarker;
	}

    /// <summary>
    /// Checks if current marker is pointing to storage marker
    /// </summary>
    /// <returns></returns>
	public bool AtStorageMarker()
	{
        return _intStorageMarker == _intMarker;
	}


    /// <summary>
    /// Checks if the last action and the action that is to be pushed onto the list can be combined into a single action.
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    private bool ConsolidateAction(IActionUndo action)
    {
        // Never merge into the action at the storage marker, so the saved state remains reachable
        // by undo.
        if(AtStorageMarker()) return false;

        // A marker of -1 means every action has been undone, so there is nothing left to merge
        // into.
        if (_lstActions.Count > 0 && _intMarker >= 0)
        {
            if (_lstActions[_intMarker] is IActionConsolidate actionConsolidate)
            {
                return actionConsolidate.Consolidate(action);
            }
        }

        return false;
    }

    /// <summary>
    /// Remove all remaining actions from the list
    /// </summary>
    /// <param name="intFrom">Index to start removing actions from</param>
    private void RemoveRemaining(int intFrom)
    {
        int intLength = _lstActions.Count - intFrom;
        if (intLength > 0)
        {
            _lstActions.RemoveRange(intFrom, intLength);
            // A saved state among the removed entries can no longer be reached.
            if (_intStorageMarker >= intFrom) _intStorageMarker = int.MinValue;
            // Trimming releases the unused capacity after a large cut of redo history.
            _lstActions.TrimExcess();
        }
    }
}
