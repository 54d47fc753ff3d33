using WelmeLio.Core.Text.Scripting.PageParser;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Scripting.Interfaces;

/// <summary>
/// Tree node holding parsed blocks; Parent is null at the root.
/// </summary>
public interface IBlockContainer
{
    IBlockContainer Parent
    {
        get;
    }

    /// <summary>
    /// Add a block to the current container, calling benefactor to split blocks into child,text,group,root
    /// </summary>
    void Add(Block blockAdd);

    IEnumerable<Block> Children();
}
