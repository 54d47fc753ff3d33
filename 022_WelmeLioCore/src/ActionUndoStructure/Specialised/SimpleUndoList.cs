using System.Collections.Generic;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure.Specialised;

/// <summary>
/// Actions within the undo / Redo list are handled internally
/// <para>Destroying / Recreating Undo-Redo Batches with Every Call</para>
/// </summary>
public class SimpleUndoList
{
    /// <summary>
    /// Holds every action with no marker, so undo and redo always cover the whole list.
    /// </summary>
    private readonly List<IActionUndo> _lstActions;

    /// <summary>
    /// Constructor
    /// </summary>
    public SimpleUndoList()
    {
        _lstActions = new List<IActionUndo>();
    }


    /// <summary>
    /// Number of actions current in list
    /// </summary>
    public int Count { get { return _lstActions.Count; } }

    /// <summary>
    /// Add new Action to the List
    /// </summary>
    /// <param name="cmdRequest"></param>
    public void Push(IActionUndo cmdRequest)
    {
        // Null requests are ignored so the undo and redo loops never meet a null entry.
        if(cmdRequest == null) return;
        if (!ConsolidateAction(cmdRequest))
            _lstActions.Add(cmdRequest);
    }

    /// <summary>
    /// Checks if an undo is possible
    /// </summary>
    /// <returns></returns>
    public bool CanUndo()
    {
        if (_lstActions.Count == 0) return false;

        return true;
    }

    /// <summary>
    /// Performs an undo
    /// </summary>
    public void Undo()
    {
        // Undoes every action from newest to oldest and moves no position, so calling it twice
        // applies the whole undo twice.
        if (CanUndo())
            for (int intIter = _lstActions.Count - 1; intIter >= 0; intIter--)
                _lstActions[intIter].Undo();
    }

    /// <summary>
    /// Checks if a redo is possible
    /// </summary>
    /// <returns></returns>
    public bool CanRedo()
    {
        // Redo is allowed whenever the list has entries, so calls are not checked against a
        // previous Undo.
        if (_lstActions.Count == 0) return false;

        return true;
    }

    /// <summary>
    /// Performs a redo with the current action list
    /// </summary>
    public void Redo()
    {
        // Replays every action from oldest to newest.
        if (CanRedo())
            for (int intIter = 0; intIter < _lstActions.Count; intIter++)
                _lstActions[intIter].Redo();
    }

    /// <summary>
    /// Checks if a duplicate action is within the list
    /// </summary>
    /// <param name="cmdFind"></param>
    /// <returns></returns>
    public bool Contains(IActionUndo cmdFind)
    {
        return _lstActions.Contains(cmdFind);
    }

    /// <summary>
    /// Clears all actions from the list
    /// </summary>
    public void Clear()
    {
        _lstActions.Clear();
    }

    private bool ConsolidateAction(IActionUndo action)
    {
        // Only the newest action can take in the incoming one; here there is no storage marker to
        // stop a merge.
        if (_lstActions.Count > 0)
        {
            if (_lstActions[_lstActions.Count - 1] is IActionConsolidate actionConsolidate)
            {
                return actionConsolidate.Consolidate(action);
            }
        }
        return false;
    }
}
