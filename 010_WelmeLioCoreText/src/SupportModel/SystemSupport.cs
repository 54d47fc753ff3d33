using System;

namespace WelmeLio.Core.Text.SupportModel
{
    /// <summary>
    /// Provides ability to extract environment variables
    /// </summary>
    public class SystemSupport
    {
        /// <summary>
        /// The User Name for the current user
        /// </summary>
        public string UserName
        {
            get { return System.Environment.UserName; }
        }

        /// <summary>
        /// The User Domain, the current user 
        /// </summary>
        public string UserDomainName
        {
            get { return System.Environment.UserDomainName; }
        }
        /// <summary>
        /// The computer name remote or local if the program runs on local machine
        /// </summary>
        public string ComputerName
        {
            get { return System.Environment.MachineName; }
        }
        /// <summary>
        /// This command allows you to get any environment variable.  E.g. system.Environment("SystemRoot")
        /// </summary>
        public string Environment(string strName)
        {
            return System.Environment.GetEnvironmentVariable(strName);
        }
    }
}
