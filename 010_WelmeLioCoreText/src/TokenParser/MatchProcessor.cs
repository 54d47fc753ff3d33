/*
 * Splits text into matches by feeding it one char at a time to a TokenCollection. Each char is
 * buffered, and when the first enabled token completes on that char, the token's PostMatch moves
 * its chars out of the buffer and the buffered text and the token text are reported. The buffers
 * and the yielded Match are instance fields reused on every match, so read each Match before
 * advancing.
 */
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.Text.TokenParser
{
  public class MatchProcessor<TID>
  {
    private readonly TokenCollection<TID> _tokenCollection = new TokenCollection<TID>();
    private readonly StringBuilder _sbBuffer = new StringBuilder();
    private readonly StringBuilder _sbToken = new StringBuilder();
    private readonly Match<TID> _matchRet = new Match<TID>();

    public TokenCollection<TID> Tokens
    {
      get
      {
        return _tokenCollection;
      }
    }

    public IEnumerable<Match<TID>> ProcessString(string sourceText)
    {
      if (string.IsNullOrEmpty(sourceText))
      {
        yield break;
      }

      using (var text = new StringReader(sourceText))
      {
        foreach (var value in ProcessText(text))
        {
          yield return value;
        }
      }
    }

    public IEnumerable<Match<TID>> ProcessText(TextReader textReader)
    {
      int intPos = 0;
      int matchCount = 0;

      _matchRet._ResetSate();
      char cRead = (char)textReader.Read();

      // TextReader.Read returns -1 at the end of input, and the cast turns that into the char
      // compared here.
      while (cRead != unchecked((char)-1))
      {
        _sbBuffer.Append(cRead);
        TokenBase<TID> tokenMatch = _tokenCollection._ProcessChar(cRead);

        if (tokenMatch != null)
        {
          tokenMatch.PostMatch(_sbBuffer, _sbToken);
          _matchRet._UpdateSate(_sbBuffer.ToString(), _sbToken.ToString(), intPos, tokenMatch);

          _sbBuffer.Length = 0;
          _sbToken.Length = 0;

          yield return _matchRet;
          matchCount++;
        }

        intPos++;
        cRead = (char)textReader.Read();
      }

      // The closing token-less Match carries any leftover text. It is also sent when matches
      // consumed all of the text, but not for empty input.
      if (_sbBuffer.Length > 0 || matchCount > 0)
      {
        _matchRet._UpdateSate(_sbBuffer.ToString(), _sbToken.ToString(), intPos, null);

        _sbBuffer.Length = 0;
        _sbToken.Length = 0;

        yield return _matchRet;
      }
    }
  }
}
