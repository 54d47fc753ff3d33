namespace WelmeLio.Core.ActionUndoStructure.Interfaces;

/// <summary>
/// Custom method to count actions in undo / redo list
/// </summary>
public interface IActionContainer
{
    /// <summary>
    /// Number of actions tracked
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Add action to watch list
    /// </summary>
    /// <param name="action"></param>
    void Push(IActionUndo action);
}
