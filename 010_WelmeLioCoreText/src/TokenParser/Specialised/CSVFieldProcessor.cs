/*
 * Rewrites one field value by running it through a MatchProcessor that recognises line ends, the
 * separator and, with the four-argument constructor, the field-open and field-close strings. Line
 * ends become the configured newline symbol, with a CR/NL pair producing one symbol. Without field
 * marks, separators are replaced by that symbol too; with them, the field-close text is appended
 * after each matched close. NeedSurrounds reports whether the last ProcessString call matched any
 * token.
 */
using System.Text;
using System.Linq;
using WelmeLio.Core.Text.TokenParser.Tokens;

namespace WelmeLio.Core.Text.TokenParser.Specialised
{
  public class CSVFieldProcessor
  {
    //-----------------------------------------------------------------------------

    enum TokenID
    {
      CRNL,
      FieldSeparate,
      FieldOpen,
      FieldClose
    };

    //-----------------------------------------------------------------------------

    private readonly MatchProcessor<TokenID> _matchProcessor;
    /// <summary>
    /// Kept as a field so its Valid flag can be read after each CRNL match.
    /// </summary>
    private readonly NewLineCleanToken<TokenID> _newLineToken;
    private readonly string _strNewLineSymbol;
    private readonly bool _bHaveSurrounds;

    private readonly string _strFieldClose = string.Empty;
    private bool _bNeedSurrounds;

    //-----------------------------------------------------------------------------

    //-----------------------------------------------------------------------------

    public CSVFieldProcessor(string strSeparator, string strNewLineSymbol)
    {
      _strNewLineSymbol = strNewLineSymbol;

      _matchProcessor = new MatchProcessor<TokenID>();
      _newLineToken = new NewLineCleanToken<TokenID>(TokenID.CRNL);
      _matchProcessor.Tokens.Add(_newLineToken);
      _matchProcessor.Tokens.Add(new StringToken<TokenID>(TokenID.FieldSeparate, strSeparator));

      _bHaveSurrounds = false;
    }

    //-----------------------------------------------------------------------------

    public CSVFieldProcessor(string strSeparator, string strFieldOpen, string strFieldClose, string strNewLineSymbol)
    {
      _strNewLineSymbol = strNewLineSymbol;
      _strFieldClose = strFieldClose;

      _matchProcessor = new MatchProcessor<TokenID>();
      _newLineToken = new NewLineCleanToken<TokenID>(TokenID.CRNL);
      _matchProcessor.Tokens.Add(_newLineToken);
      _matchProcessor.Tokens.Add(new StringToken<TokenID>(TokenID.FieldSeparate, strSeparator));
      _matchProcessor.Tokens.Add(new StringToken<TokenID>(TokenID.FieldOpen, strFieldOpen));
      _matchProcessor.Tokens.Add(new StringToken<TokenID>(TokenID.FieldClose, strFieldClose));

      _bHaveSurrounds = true;
    }

    //-----------------------------------------------------------------------------

    //-----------------------------------------------------------------------------

    public string NewLineSymbol
    {
      get { return _strNewLineSymbol; }
    }

    //-----------------------------------------------------------------------------

    public bool NeedSurrounds
    {
      get { return _bNeedSurrounds; }
    }

    //-----------------------------------------------------------------------------

    public string ProcessString(string strSource)
    {
      // Cleared first so a null or empty source reports no surrounds.
      _bNeedSurrounds = false;

      if (string.IsNullOrEmpty(strSource))
      {
        return string.Empty;
      }

      StringBuilder sbResult = new StringBuilder();

      foreach (var varMatch in _matchProcessor.ProcessString(strSource))
      {
        // At end of stream, whatever text is still buffered is appended unchanged.
        if (varMatch.IsEOS())
        {
          sbResult.Append(varMatch.BufferGet(true));
        }
        else
        {
          switch (varMatch.Token.ID)
          {
            case TokenID.CRNL:
              varMatch.BufferTrim(1);
              sbResult.Append(varMatch.BufferGet(true));
              // Only the first character of a CR/NL pair, or each repeated line end, is Valid, so
              // \r\n appends one symbol and \n\n appends two.
              if (_newLineToken.Valid)
              {
                sbResult.Append(_strNewLineSymbol);
              }
              break;

            case TokenID.FieldSeparate:
              if (_bHaveSurrounds)
              {
                sbResult.Append(varMatch.BufferGet(true));
              }
              else
              {
                // Without field marks the separator text is cut from the buffer and the newline
                // symbol is written in its place.
                varMatch.BufferTrim(varMatch.Token.Length);
                sbResult.Append(varMatch.BufferGet(true));
                sbResult.Append(_strNewLineSymbol);
              }
              break;

            case TokenID.FieldOpen:
              sbResult.Append(varMatch.BufferGet(true));
              break;

            case TokenID.FieldClose:
              sbResult.Append(varMatch.BufferGet(true));
              sbResult.Append(_strFieldClose);
              break;
          }

          // Any matched token, whatever its kind, marks the value as needing surrounds.
          _bNeedSurrounds = true;
        }
      }

      return sbResult.ToString();
    }

    //-----------------------------------------------------------------------------
  }
}
