namespace WelmeLio.Core.ActionUndoStructure.Interfaces;
/// <summary>
/// The required methods to be performed for an action to be undone
/// </summary>
public interface IActionUndo
{
    /// <summary>
    /// Revert the action using the required action method
    /// </summary>
    void Undo();

    /// <summary>
    /// Reapply the action using the required action method
    /// </summary>
    void Redo();
}
