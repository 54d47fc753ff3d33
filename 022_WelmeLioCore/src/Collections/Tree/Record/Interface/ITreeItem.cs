using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.Tree.Record.Interface;

/// <summary>
/// Interface to allow conversion from database records
/// </summary>
/// <typeparam name="TID"></typeparam>
public interface ITreeItem<TID> : IIdenifiable<TID>, INamedItem
{
    /// <summary>
    /// Parent Identifier
    /// </summary>
    TID ParentID { get; }

    /// <summary>
    /// Tree Depth
    /// </summary>
    int Depth { get; set; }
}
