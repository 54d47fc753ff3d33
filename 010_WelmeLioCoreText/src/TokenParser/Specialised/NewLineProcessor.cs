/*
 * Replaces each line break, whether a CR, an LF or a CR-LF or LF-CR pair, with a given symbol, or
 * splits text at line breaks, using one NewLineAlternativeToken.
 */
using System.Collections.Generic;
using System.Text;

using WelmeLio.Core.Text.TokenParser.Tokens;

namespace WelmeLio.Core.Text.TokenParser.Specialised
{
  public class NewLineProcessor
  {
    private readonly MatchProcessor<TokenID> _matchProcessor;
    private readonly NewLineAlternativeToken<TokenID> _newLineToken;
    private readonly string _strNewLineSymbol;

    private enum TokenID
    {
      CRNL,
    }

    public NewLineProcessor(string strNewLineSymbol)
    {
      _strNewLineSymbol = strNewLineSymbol;
      _matchProcessor = new MatchProcessor<TokenID>();
      _newLineToken = new NewLineAlternativeToken<TokenID>(TokenID.CRNL);

      _matchProcessor.Tokens.Add(_newLineToken);
    }

    public string NewLineSymbol
    {
      get
      {
        return _strNewLineSymbol;
      }
    }

    public string ProcessString(string strSource)
    {
      StringBuilder sbText = new StringBuilder();
      foreach (Match<TokenID> match in _matchProcessor.ProcessString(strSource))
      {
        sbText.Append(match.TextValue);

        // For example, "a\r\nb" gives "a", the symbol, then "b", because the LF is the second char
        // of the pair and adds nothing; "a\n\nb" gives two symbols.
        if (!match.IsEOS() && !_newLineToken.Alternative)
        {
          sbText.Append(_strNewLineSymbol);
        }
      }

      return sbText.ToString();
    }

    public IEnumerable<string> SplitString(string strSource)
    {
      foreach (Match<TokenID> match in _matchProcessor.ProcessString(strSource))
      {
        // Alternative is also read for the final token-less match, where it still holds the state
        // left by the last char read.
        if (!_newLineToken.Alternative)
        {
          yield return match.TextValue;
        }
      }
    }
  }
}
