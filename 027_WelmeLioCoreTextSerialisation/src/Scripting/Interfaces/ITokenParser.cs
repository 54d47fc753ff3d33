/*
 * Splits an expression into ParsedParts around tokens marked by OpenToken and CloseToken.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Interfaces
{
    public interface ITokenParser
    {
        String OpenToken { get; }
        String CloseToken { get; }
        IEnumerable<ParsedPart> GetStringParts(String strExpression);
    }
}
