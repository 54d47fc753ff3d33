/*
 * Defines an application exception that wraps another exception with a message.
 */
using System;

namespace WelmeLio.Core.Threading.Extras
{
    public class DelayedThreadException : System.ApplicationException
    {
        /// <summary>
        /// Hands both arguments unchanged to the ApplicationException constructor.
        /// </summary>
        public DelayedThreadException(string strMessagem, Exception expInner)
            : base(strMessagem, expInner)
        {
        }
    }
}
