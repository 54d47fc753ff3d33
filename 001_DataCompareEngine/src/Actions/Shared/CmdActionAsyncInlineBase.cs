/*
 * Marker base joining the async command base with the inline async interface, adding no members.
 */
using DataCompare.Engine.Actions.Interface;

namespace DataCompare.Engine.Actions.Shared
{
    public abstract class CmdActionAsyncInlineBase : CmdActionAsyncBase, ICommandActionAsyncInline
    {
    }
}
