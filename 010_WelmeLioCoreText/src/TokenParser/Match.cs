/*
 * Holds one result from MatchProcessor: the text read since the last match, the text of the token
 * that ended it, the position of the char that completed it, and the token itself. A null token
 * marks the end of input. MatchProcessor reuses a single instance and rewrites it through
 * _UpdateSate.
 */
namespace WelmeLio.Core.Text.TokenParser
{
  public class Match<TID>
  {
    private string _textValue = string.Empty;
    private string _tokenValue = string.Empty;
    private int _intPosition = 0;
    private TokenBase<TID> _tokenMatch = null;

    public string TextValue
    {
      get
      {
        return _textValue;
      }
    }

    public string TokenValue
    {
      get
      {
        return _tokenValue;
      }

      set
      {
        _tokenValue = value;
      }
    }

    public TokenBase<TID> Token
    {
      get
      {
        return _tokenMatch;
      }
    }

    public int Position
    {
      get
      {
        return _intPosition;
      }
    }

    /// <summary>
    /// True only for the final match, which is yielded after the input runs out.
    /// </summary>
    public bool IsEOS()
    {
      return _tokenMatch == null;
    }

    /// <summary>
    /// The text before the token followed by the token itself; bClear empties both.
    /// </summary>
    public string BufferGet(bool bClear)
    {
      string strBuffer = _textValue + _tokenValue;
      if (bClear)
      {
        _textValue = string.Empty;
        _tokenValue = string.Empty;
      }
      return strBuffer;
    }

    /// <summary>
    /// Drops up to intLength characters from the end of the buffer, the token's first.
    /// </summary>
    public void BufferTrim(int intLength)
    {
      string strBuffer = _textValue + _tokenValue;
      // For example, text "ab" with token "@x" trimmed by 1 leaves token "@", and trimmed by 3
      // leaves text "a" with an empty token.
      strBuffer = strBuffer.Substring(0, strBuffer.Length - System.Math.Min(intLength, strBuffer.Length));
      if (strBuffer.Length >= _textValue.Length)
      {
        _tokenValue = strBuffer.Substring(_textValue.Length);
      }
      else
      {
        _textValue = strBuffer;
        _tokenValue = string.Empty;
      }
    }

    /// <summary>
    /// Clears the text, the position and the token; the token text is overwritten by the next
    /// _UpdateSate.
    /// </summary>
    internal void _ResetSate()
    {
      _textValue = string.Empty;
      _intPosition = 0;
      _tokenMatch = null;
    }

    internal void _UpdateSate(string textValue, string tokenValue, int intPosition, TokenBase<TID> tokenMatch)
    {
      _textValue = textValue;
      _tokenValue = tokenValue;
      _intPosition = intPosition;
      _tokenMatch = tokenMatch;
    }
  }
}
