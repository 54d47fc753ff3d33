/*
 * Exception that carries only a caller-supplied message, adding no data.
 */
using System;

namespace WelmeLio.Core.Text.Parser
{
    public class BreakExistsException : Exception
    {
        public BreakExistsException(string strMessage) : base(strMessage)
        { }
    }
}
