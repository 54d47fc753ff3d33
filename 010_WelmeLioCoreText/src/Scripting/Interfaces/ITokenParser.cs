using System.Collections.Generic;

namespace WelmeLio.Core.Text.Scripting.Interfaces;

/// <summary>
/// Parse a string into a sequence of blocks
/// </summary>
public interface ITokenParser
{
    //opening and closing tokens - abstracted

    string OpenToken
    {
        get;
    }

    string CloseToken
    {
        get;
    }

    IEnumerable<ParsedPart> GetStringParts(string strExpression);

}
