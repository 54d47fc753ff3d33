/*
 * Base for commands that, besides the synchronous members of the shared command base, offer an
 * execute call reporting progress through a monitor.
 */
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;

using WelmeLio.Core.Architecture.Interface;

namespace DataCompare.Engine.Actions.Shared
{
    public abstract class CmdActionAsyncBase : CmdActionBase, ICommandActionAsync
    {
        public abstract void ExecuteAsync(ActionContext context, object objParam, IMonitor monitor);
    }
}
