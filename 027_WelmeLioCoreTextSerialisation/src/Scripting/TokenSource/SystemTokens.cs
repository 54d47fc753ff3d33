/*
 * Exposes the current user name, user domain name and machine name from System.Environment as
 * token properties, plus a method that looks up an environment variable by name.
 */
using System;

namespace WelmeLio.Core.Text.Serialisation.Scripting.TokenSource
{
    public class SystemTokens
    {
        // Properties
        public string UserName
        {
            get
            {
                return System.Environment.UserName;
            }
        }
        public string UserDomainName
        {
            get
            {
                return System.Environment.UserDomainName;
            }
        }
        public string ComputerName
        {
            get
            {
                return System.Environment.MachineName;
            }
        }
        // Methods
        public string Environment(string strName)
        {
            // An unset variable returns null, which TokenResolverBatch treats as an unresolved
            // token.
            return System.Environment.GetEnvironmentVariable(strName);
        }
    }
}
