/*
 * Turns plain text into HTML by wrapping e-mail addresses and www, http: and https: addresses in
 * anchor tags, and writes the given newline symbol for each line break. It runs a two-state
 * scanner over MatchProcessor. While no link is open, the @ and prefix tokens are active and
 * whitespace is ignored; once a link starts, only the newline and whitespace tokens are active, so
 * the next break closes it. Text before a link goes straight to _sbResult, the link itself
 * collects in _sbLink, and Reset hands back the result and clears every buffer.
 */
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Parsing.TokenParser;
using WelmeLio.Core.Text.Parsing.TokenParser.Extensions;
using WelmeLio.Core.Text.Parsing.TokenParser.Tokens;
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Specialised
{
    public class LinkProcessor
    {
        #region Nested type: TokenID

        private enum TokenID
        {
            None,
            CRNL,
            WhiteSpace,
            Email,
            WWW,
            HTTP,
            HTTPS
        }
        #endregion

        #region Fields - private

        private readonly MatchProcessor<TokenID> _matchProcessor;
        /// <summary>
        /// Kept as a field so its Alternative flag can be read: the second character of a CR/LF or
        /// LF/CR pair sets it and produces no extra newline symbol.
        /// </summary>
        private readonly NewLineAlternativeToken<TokenID> _newLineMatch;
        /// <summary>
        /// Kind of link being collected in _sbLink, None when no link is open; ProcessLinkBuffer
        /// uses it to pick the anchor format.
        /// </summary>
        private TokenID _tokenLastLink;
        private readonly string _newLineSymbol = string.Empty;
        private readonly StringBuilder _sbResult = new StringBuilder();
        private readonly StringBuilder _sbLink = new StringBuilder();
        /// <summary>
        /// Holds trailing punctuation cut off a link so it is written after the closing tag, e.g.
        /// the final period of a sentence.
        /// </summary>
        private readonly StringBuilder _sbLinkTrail = new StringBuilder();

        /// <summary>
        /// Punctuation that GetEmailName accepts before the @, alongside letters and digits.
        /// </summary>
        private readonly HashSet<char> _emailChars = new HashSet<char>("!#$%&'*+-/=?^_`{|}~.");
        #endregion

        #region Methods

        public LinkProcessor(string newLineSymbol)
        {
            _matchProcessor = new MatchProcessor<TokenID>();
            _newLineSymbol = newLineSymbol;
            _newLineMatch = new NewLineAlternativeToken<TokenID>(TokenID.CRNL);
            // Order matters: each character goes to the first enabled token that accepts it. The
            // newline token is added first and is enabled in both states, so it claims CR and LF
            // before the whitespace token and sees every character it needs to track pairs.
            _matchProcessor.Tokens.Add(_newLineMatch);
            _matchProcessor.Tokens.Add(new WhiteSpaceToken<TokenID>(TokenID.WhiteSpace));
            _matchProcessor.Tokens.Add(new StringToken<TokenID>(TokenID.Email, "@"));
            _matchProcessor.Tokens.Add(new StringTokenIgnoreCase<TokenID>(TokenID.WWW, "www"));
            _matchProcessor.Tokens.Add(new StringTokenIgnoreCase<TokenID>(TokenID.HTTP, "http:"));
            _matchProcessor.Tokens.Add(new StringTokenIgnoreCase<TokenID>(TokenID.HTTPS, "https:"));

            Reset();
        }

        public string ProcessString(string strSource)
        {

            // Starts in the no-link state: every token except whitespace is active, so spaces stay
            // part of the plain text.
            _matchProcessor.Tokens.EnableOnly(false, TokenID.WhiteSpace);
            foreach (var m in _matchProcessor.ProcessString(strSource))
            {
                // The end-of-text match carries whatever followed the last token; an open link
                // takes it as its remainder.
                if (m.IsEOS())
                {
                    if (TokenID.None != _tokenLastLink)
                    {
                        _sbLink.Append(m.TextValue);
                        ProcessLinkBuffer();
                    }
                    else
                    {
                        _sbResult.Append(m.TextValue);
                    }
                    continue;
                }
                switch (m.Token.ID)
                {
                    case TokenID.CRNL:
                        // The second character of a line-break pair adds nothing, so CR LF yields
                        // one newline symbol.
                        if (!_newLineMatch.Alternative)
                        {
                            // Empty text means nothing followed the link prefix, so an open link
                            // such as a bare www is written back as plain text.
                            if (string.IsNullOrWhiteSpace(m.TextValue))
                            {
                                AbortLinkBuffer();
                                _sbResult.Append(m.TextValue);
                                _sbResult.Append(_newLineSymbol);
                            }
                            else
                            {
                                // Otherwise the text completes the open link; with no link open,
                                // ProcessLinkBuffer falls back to AbortLinkBuffer, which writes
                                // the text unchanged.
                                _sbLink.Append(m.TextValue);
                                ProcessLinkBuffer();
                                _sbResult.Append(_newLineSymbol);
                            }
                        }
                        _matchProcessor.Tokens.EnableOnly(false, TokenID.WhiteSpace);
                        break;
                    case TokenID.WhiteSpace:
                        // Whitespace is matched only while a link is open; it ends the link and is
                        // itself written after it.
                        if (string.IsNullOrWhiteSpace(m.TextValue))
                        {
                            AbortLinkBuffer();
                            _sbResult.Append(m.TextValue);
                            _sbResult.Append(m.TokenValue);
                        }
                        else
                        {
                            _sbLink.Append(m.TextValue);
                            ProcessLinkBuffer();
                            _sbResult.Append(m.TokenValue);
                        }
                        _matchProcessor.Tokens.EnableOnly(false, TokenID.WhiteSpace);
                        break;
                    case TokenID.Email:
                        // TextValue is everything since the previous match, e.g. "write to ab.c";
                        // GetEmailName takes its trailing run "ab.c" as the local part.
                        string strLink = GetEmailName(m.TextValue);
                        // With no local part before '@', the preceding text and the '@' go out as
                        // plain text.
                        if (string.IsNullOrWhiteSpace(strLink))
                        {
                            _sbResult.Append(m.TextValue);
                            _sbResult.Append(m.TokenValue);
                            break;
                        }
                        // The text minus the local part goes out as plain text, and the local part
                        // plus @ starts the link buffer.
                        _sbResult.Append(m.TextValue.Remove(m.TextValue.Length - strLink.Length, strLink.Length));
                        _sbLink.Append(strLink);
                        _sbLink.Append(m.TokenValue);
                        _tokenLastLink = m.Token.ID;
                        // Open-link state: only a line break or whitespace can end the address.
                        _matchProcessor.Tokens.EnableOnly(true, TokenID.CRNL, TokenID.WhiteSpace);
                        break;
                    case TokenID.WWW:
                    case TokenID.HTTP:
                    case TokenID.HTTPS:
                        _sbResult.Append(m.TextValue);
                        // TokenValue is the prefix as typed, with its case kept, e.g. "WWW".
                        _sbLink.Append(m.TokenValue);
                        _tokenLastLink = m.Token.ID;
                        _matchProcessor.Tokens.EnableOnly(true, TokenID.CRNL, TokenID.WhiteSpace);
                        break;
                }

            }
            return Reset();
        }

        /// <summary>
        /// Returns the accumulated output and restores the no-link state, also clearing partial
        /// progress in the string tokens; the constructor calls it too, so the first run starts
        /// from the same state.
        /// </summary>
        private string Reset()
        {
            string sbRet = _sbResult.ToString();
            _tokenLastLink = TokenID.None;
            _matchProcessor.Tokens.ResetAll();
            _sbResult.Length = 0;
            _sbLink.Length = 0;
            _sbLinkTrail.Length = 0;
            return sbRet;
        }

        /// <summary>
        /// Writes the open link as an anchor, or as plain text when no link is open, then closes
        /// it.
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
            _sbResult.BufferAppend(_sbLink);
            _sbLink.Length = 0;
            _sbLinkTrail.Length = 0;
            _tokenLastLink = TokenID.None;
        }

        private void ProcessEmail()
        {
            if (_sbLink.IsNullOrEmpty())
            {
                return;
            }
            _sbLink.BufferTrim(c => !char.IsLetterOrDigit(c), _sbLinkTrail);

            _sbResult.Append("<a href='mailto:");
            AppendLinkEncoded(_sbResult, _sbLink);
            _sbResult.Append("'>");
            AppendLinkEncoded(_sbResult, _sbLink);
            _sbResult.Append("</a>");
            _sbResult.BufferAppend(_sbLinkTrail);

        }

        private void ProcessLink()
        {
            if (_sbLink.IsNullOrEmpty())
            {
                return;
            }
            _sbLink.BufferTrim(c => !char.IsLetterOrDigit(c), _sbLinkTrail);

            _sbResult.Append("<a href='");
            if (_sbLink.StartsWith("www", true))
            {
                _sbResult.Append("http://");
            }
            AppendLinkEncoded(_sbResult, _sbLink);
            _sbResult.Append("' target='_blank'>");
            AppendLinkEncoded(_sbResult, _sbLink);
            _sbResult.Append("</a>");
            _sbResult.BufferAppend(_sbLinkTrail);

        }

        /// <summary>
        /// Copies source to target, writing ', ", &lt; and &gt; as HTML character references and
        /// every other character unchanged.
        /// </summary>
        private static void AppendLinkEncoded(StringBuilder target, StringBuilder source)
        {
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                switch (c)
                {
                    case '\'': target.Append("&#39;"); break;
                    case '"': target.Append("&quot;"); break;
                    case '<': target.Append("&lt;"); break;
                    case '>': target.Append("&gt;"); break;
                    default: target.Append(c); break;
                }
            }
        }

        /// <summary>
        /// Walks back from the end while characters are letters, digits or _emailChars and returns
        /// that trailing run. It returns the whole text when every character qualifies and an empty
        /// string when the last one does not, e.g. "mail: ab.c" gives "ab.c".
        /// </summary>
        private string GetEmailName(string text)
        {
            for (int i = text.Length - 1; i >= 0; i--)
            {
                char c = text[i];
                if (!(char.IsLetterOrDigit(c) || _emailChars.Contains(c)))
                {
                    return text.Substring(i + 1, text.Length - i -1);
                }
            }
            return text;
        }
        #endregion
    }
}
