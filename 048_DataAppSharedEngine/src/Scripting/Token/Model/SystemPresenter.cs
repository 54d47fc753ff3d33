using System;

namespace DataApp.Shared.Engine.Scripting.Token.Model
{
    /// <summary>
    /// Tokens of the running system, for example {System.Now}.
    /// </summary>
    public class SystemPresenter
    {
        public DateTime Now => DateTime.Now;

        public string MachineName => Environment.MachineName;

        public string UserName => Environment.UserName;
    }
}
