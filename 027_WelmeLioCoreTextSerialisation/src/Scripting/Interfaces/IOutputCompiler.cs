/*
 * Turns parsed Blocks into OutputBlocks, with Initialise run before and Finalise run after, which
 * is told whether compilation succeeded.
 */
using WelmeLio.Core.Text.Serialisation.Scripting.PageCompiler;
using WelmeLio.Core.Text.Serialisation.Scripting.PageParser;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Interfaces
{
    public interface IOutputCompiler
    {
        OutputBlock CreateOutput(Block block);
         void Initialise();
        void Finalise(bool bSuccessful);
    }
}
