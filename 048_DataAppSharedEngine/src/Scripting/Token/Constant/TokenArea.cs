using System;

namespace DataApp.Shared.Engine.Scripting.Token.Constant
{
    /// <summary>
    /// Which token presenters a token processor gets; System is always there.
    /// </summary>
    [Flags]
    public enum TokenArea
    {
        None = 0,
        DataMigration = 1
    }
}
