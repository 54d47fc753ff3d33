/*
 * Node in a tree of Blocks: Parent links upward, and Children enumerates what Add has stored.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Scripting.PageParser;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Interfaces
{
    public interface IBlockContainer
    {
        IBlockContainer Parent { get;}
        void Add(Block blockAdd);
        IEnumerable<Block> Children();
   }
}
