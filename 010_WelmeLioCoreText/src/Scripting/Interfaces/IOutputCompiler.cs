/*
 * Creates an OutputBlock from a Block, with Initialise and Finalise hooks; Finalise receives a
 * success flag.
 */
using WelmeLio.Core.Text.Scripting.PageCompiler;
using WelmeLio.Core.Text.Scripting.PageParser;

namespace WelmeLio.Core.Text.Scripting.Interfaces;

public interface IOutputCompiler
{
    OutputBlock CreateOutput(Block block);
    void Initialise();
    void Finalise(bool bSuccessful);
}
