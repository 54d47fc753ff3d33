/*
 * Turns plain text into HTML: the text is HTML-encoded, line breaks become the given symbol, and
 * e-mail addresses and web addresses starting with www, http: or https: are wrapped in anchors.
 * Processing switches between two token sets. While scanning, newlines and the four link starts
 * are matched; once a link starts, only newlines and whitespace are matched, so the next such
 * match ends the link. _sbLink collects the link text, _tokenLastLink its kind, and _sbResult the
 * output, which Reset returns and clears.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using WelmeLio.Core.Text.TokenParser.Tokens;
using WelmeLio.Core.Text.TokenParser.Extensions;

using WelmeLioExtensions = WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.TokenParser.Specialised
{
  public class LinkProcessor
  {
    private readonly MatchProcessor<TokenID> _matchProcessor;
    private readonly NewLineAlternativeToken<TokenID> _newLineMatch;
    private readonly string _newLineSymbol = string.Empty;
    /// <summary>
    /// Kind of the open link, or None when no link is being collected.
    /// </summary>
    private TokenID _tokenLastLink;

    public LinkProcessor(string newLineSymbol)
    {
      _matchProcessor = new MatchProcessor<TokenID>();

      _newLineSymbol = newLineSymbol;
      _newLineMatch = new NewLineAlternativeToken<TokenID>(TokenID.CRNL);

      _matchProcessor.Tokens.Add(_newLineMatch);
      _matchProcessor.Tokens.Add(new WhiteSpaceToken<TokenID>(TokenID.WhiteSpace));
      _matchProcessor.Tokens.Add(new StringToken<TokenID>(TokenID.Email, "@"));
      _matchProcessor.Tokens.Add(new StringTokenIgnoreCase<TokenID>(TokenID.WWW, "www"));
      _matchProcessor.Tokens.Add(new StringTokenIgnoreCase<TokenID>(TokenID.HTTP, "http:"));
      _matchProcessor.Tokens.Add(new StringTokenIgnoreCase<TokenID>(TokenID.HTTPS, "https:"));

      Reset();
    }


    private readonly StringBuilder _sbResult = new StringBuilder();
    private readonly StringBuilder _sbLink = new StringBuilder();
    private readonly StringBuilder _sbLinkTrail = new StringBuilder();

    /// <summary>
    /// Chars other than letters and digits that GetEmailName accepts in the name before the @.
    /// </summary>
    private readonly HashSet<char> _emailChars = new HashSet<char>("!#$%&'*+-/=?^_`{|}~.");

    public string ProcessString(string strSource)
    {
      // Disables whitespace and enables every other token, which is the scanning set used outside
      // a link. Null or empty input yields no matches, so the result is empty.
      _matchProcessor.Tokens.EnableOnly(false, TokenID.WhiteSpace);

      foreach (Match<TokenID> match in _matchProcessor.ProcessString(strSource))
      {
        if (match.IsEOS())
        {
          // Input ended inside a link, so the rest of the text completes it.
          if (TokenID.None != _tokenLastLink)
          {
            _sbLink.Append(match.TextValue);
            ProcessLinkBuffer();
          }
          else
          {
            AppendEncoded(match.TextValue);
          }
        }
        else
        {
          switch (match.Token.ID)
          {
            case TokenID.CRNL:
              // The second char of a CR-LF or LF-CR pair adds nothing, so each pair gives one
              // symbol.
              if (!_newLineMatch.Alternative)
              {
                if (string.IsNullOrWhiteSpace(match.TextValue))
                {
                  AbortLinkBuffer();
                  _sbResult.Append(match.TextValue);
                  _sbResult.Append(_newLineSymbol);
                }
                else
                {
                  // Outside a link _sbLink is empty, and ProcessLinkBuffer falls back to writing
                  // this text as encoded plain text. Inside a link, this text completes it.
                  _sbLink.Append(match.TextValue);
                  ProcessLinkBuffer();
                  _sbResult.Append(_newLineSymbol);
                }
              }

              _matchProcessor.Tokens.EnableOnly(false, TokenID.WhiteSpace);

              break;

            case TokenID.WhiteSpace:
              // Whitespace only matches inside a link. When nothing follows the start, as in "www
              // ", there is no link and the start is written as plain text.
              if (string.IsNullOrWhiteSpace(match.TextValue))
              {
                AbortLinkBuffer();
                _sbResult.Append(match.TextValue);
                _sbResult.Append(match.TokenValue);
              }
              else
              {
                _sbLink.Append(match.TextValue);
                ProcessLinkBuffer();
                _sbResult.Append(match.TokenValue);
              }

              _matchProcessor.Tokens.EnableOnly(false, TokenID.WhiteSpace);

              break;

            case TokenID.Email:
              {
                string strEmailName = GetEmailName(match.TextValue);

                if (!string.IsNullOrWhiteSpace(strEmailName))
                {
                  // For example, "mail:john.doe" before the @ writes "mail:" as plain text and
                  // starts the link with "john.doe@", because ':' is not an allowed name char.
                  AppendEncoded(match.TextValue.Remove(match.TextValue.Length - strEmailName.Length, strEmailName.Length));

                  _sbLink.Append(strEmailName);
                  _sbLink.Append(match.TokenValue);
                  _tokenLastLink = match.Token.ID;

                  _matchProcessor.Tokens.EnableOnly(true, TokenID.CRNL, TokenID.WhiteSpace);
                }
                else
                {
                  // There is no name before the @, as in "x @", so both parts stay plain text.
                  AppendEncoded(match.TextValue);
                  AppendEncoded(match.TokenValue);
                }
              }
              break;

            case TokenID.WWW:
            case TokenID.HTTP:
            case TokenID.HTTPS:
              {
                AppendEncoded(match.TextValue);

                _sbLink.Append(match.TokenValue);
                _tokenLastLink = match.Token.ID;

                _matchProcessor.Tokens.EnableOnly(true, TokenID.CRNL, TokenID.WhiteSpace);
              }
              break;
          }
        }
      }

      return Reset();
    }

    /// <summary>
    /// Returns the built output and clears all state, including each token's partial match, so
    /// every ProcessString call starts fresh.
    /// </summary>
    private string Reset()
    {
      string strResult = _sbResult.ToString();

      _tokenLastLink = TokenID.None;
      _matchProcessor.Tokens.ResetAll();
      _sbResult.Length = 0;
      _sbLink.Length = 0;
      _sbLinkTrail.Length = 0;

      return strResult;
    }


    /// <summary>
    /// Writes the collected link according to its kind and then closes it; when the kind is None,
    /// the text is written as plain text.
    /// </summary>
    private void ProcessLinkBuffer()
    {
      switch (_tokenLastLink)
      {
        case TokenID.None:
          AbortLinkBuffer();
          break;

        case TokenID.Email:
          ProcessEmail();
          break;

        case TokenID.WWW:
        case TokenID.HTTP:
        case TokenID.HTTPS:
          ProcessLink();
          break;
      }

      _sbLink.Length = 0;
      _sbLinkTrail.Length = 0;
      _tokenLastLink = TokenID.None;
    }

    private void AbortLinkBuffer()
    {
      AppendEncoded(_sbLink.ToString());

      _sbLink.Length = 0;
      _sbLinkTrail.Length = 0;
      _tokenLastLink = TokenID.None;
    }

    private void ProcessEmail()
    {
      if (WelmeLioExtensions.StringBuilderExtensions.IsNullOrEmpty(_sbLink))
      {
        return;
      }

      _sbLink.BufferTrim((c) => { return !char.IsLetterOrDigit(c); }, _sbLinkTrail);

      _sbResult.Append("<a href='mailto:");
      AppendEncoded(_sbLink.ToString());
      _sbResult.Append("'>");
      AppendEncoded(_sbLink.ToString());
      _sbResult.Append("</a>");
      AppendEncoded(_sbLinkTrail.ToString());
    }

    private void AppendEncoded(string text)
    {
      _sbResult.Append(WebUtility.HtmlEncode(text));
    }

    private void ProcessLink()
    {
      if (WelmeLioExtensions.StringBuilderExtensions.IsNullOrEmpty(_sbLink))
      {
        return;
      }

      _sbLink.BufferTrim((c) => { return !char.IsLetterOrDigit(c); }, _sbLinkTrail);

      _sbResult.Append("<a href='");

      if (WelmeLioExtensions.StringBuilderExtensions.StartsWith(_sbLink, "www", true))
      {
        _sbResult.Append("http://");
      }

      AppendEncoded(_sbLink.ToString());
      _sbResult.Append("' target='_blank'>");
      AppendEncoded(_sbLink.ToString());
      _sbResult.Append("</a>");
      AppendEncoded(_sbLinkTrail.ToString());
    }

    /// <summary>
    /// Returns the trailing run of letters, digits and _emailChars. It returns the whole text if
    /// every char qualifies, and an empty string if the last char does not.
    /// </summary>
    private string GetEmailName(string text)
    {
      for (int nIter = text.Length - 1; nIter >= 0; nIter--)
      {
        char cTest = text[nIter];
        if (!char.IsLetterOrDigit(cTest) && !_emailChars.Contains(cTest))
        {
          return text.Substring(nIter + 1, text.Length - nIter - 1);
        }
      }

      return text;
    }


    /// <summary>
    /// None marks that no link is open and is never added as a token.
    /// </summary>
    private enum TokenID
    {
      None,
      CRNL,
      WhiteSpace,
      Email,
      WWW,
      HTTP,
      HTTPS,
    }
  }
}
