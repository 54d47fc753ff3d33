/*
 * A tree node record that can be identified and named, with a read-only parent ID and a settable
 * depth.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Structure;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageTree
{
    public interface ITreeItem<TID> : IIdenifiable<TID>, INamedItem
    {
        TID ParentID { get; }
        int Depth { get; set; }
    }
}
