/*
 * A command that does nothing: Execute produces no capture, and CanExecute reports false for any
 * context and parameter.
 */
using DataCompare.Engine.Actions.Shared.Model;

namespace DataCompare.Engine.Actions.Shared
{
    public class CmdActionEmpty : CmdActionBase
    {
        public CmdActionEmpty()
        { }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            CanExecute(context, objParam);
            return null;
        }

        public static bool CanExecute(ActionContext context, object objParam)
        {
            return false;
        }
    }
}
