namespace WelmeLio.Core.ActionUndoStructure.Interfaces;

/// <summary>
/// Custom Actions Require This Interface to Allow for Consolidate Action
/// </summary>
public interface IActionConsolidate
{
    /// <summary>
    /// If Possible this will consolidate the action ensuring that the undo stack is kept to a minimum
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
	bool Consolidate(IActionUndo action);
}
