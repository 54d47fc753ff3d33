using System.Text;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Interface;

/// <summary>
/// A TokenParser is a block of logic typically used in Lexing - to break up a steam of characters into known patterns -
/// and continues to capture character until the Token changes EG Punctuation -> Alpha-Numeric through using a TokenProcessor
/// (and its Token pattern matchers)
/// </summary>
internal interface IToken<TID>
{
    TID ID
    {
        get;
    }

    int Length
    {
        get;
    }

    bool Enabled
    {
        get;
        set;

    }

    /// <summary>
    /// Called after a match so the token can change the buffer and the captured text.
    /// </summary>
    void PostMatch(StringBuilder buffer, StringBuilder token);
    /// <summary>
    /// Clears match state before the token is used again.
    /// </summary>
    void Reset();
}
