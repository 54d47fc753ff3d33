using System.Collections.Generic;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure.UndoAction;

/// <summary>
/// Applies a batch of actions as a single undo / redo
/// </summary>
public class UndoBatch : IActionUndo, IActionContainer
{
    /// <summary>
    /// Stays null until the first Push, so an empty batch allocates no list.
    /// </summary>
    private List<IActionUndo>? _lstActions;

    /// <summary>
    /// Constructor
    /// </summary>
    public UndoBatch()
    {
    }

    /// <summary>
    /// Number of actions contained within the batch
    /// </summary>
    public int Count { get { if(_lstActions == null) return 0; return _lstActions.Count; } }

    /// <summary>
    /// Add action to batch
    /// </summary>
    /// <param name="cmdRequest"></param>
    public void Push(IActionUndo cmdRequest)
    {
        if(_lstActions == null)
            _lstActions = new List<IActionUndo>();

        _lstActions.Add(cmdRequest);
    }

    /// <summary>
    /// Perform Undo on all actions
    /// </summary>
    public void Undo()
    {
        if (_lstActions == null) return;
        if (_lstActions.Count == 0) return;

        // Undo runs in reverse order of pushing, so later steps that depend on earlier ones are
        // reverted first.
        for (int intIter = _lstActions.Count - 1; intIter >= 0; intIter--)
            _lstActions[intIter].Undo();
    }

    /// <summary>
    /// Perform redo on all actions
    /// </summary>
    public void Redo()
    {
        if (_lstActions == null) return;
        if (_lstActions.Count == 0) return;

        // Redo replays in push order, restoring the original sequence.
        for (int intIter = 0; intIter < _lstActions.Count; intIter++)
            _lstActions[intIter].Redo();
    }

    /// <summary>
    /// Checks if there is only 1 action
    /// </summary>
    /// <returns></returns>
    public bool IsSingleAction()
	{
        // An empty batch, whether never pushed to or with no entries, counts as not a single
        // action.
        if (_lstActions == null) return false;
        return _lstActions.Count == 1;
	}

    /// <summary>
    /// Get single action within batch
    /// </summary>
    /// <returns></returns>
    public IActionUndo? SingleAction()
	{
        if (_lstActions == null)  return null;
        if (_lstActions.Count != 1) return null;

		return _lstActions[0];
	}
}
