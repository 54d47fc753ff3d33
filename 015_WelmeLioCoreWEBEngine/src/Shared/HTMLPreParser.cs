using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;

namespace WelmeLio.Core.WEBEngine.Shared
{
  /// <summary>
  /// Reads the start of a page, up to the body, for the encoding its meta tags declare
  /// (charset, or the charset of an http-equiv Content-Type).
  /// </summary>
  public class HTMLPreParser : IHTMLProcessor
  {
    private static readonly Regex s_regexCharset = new Regex(@"charset\s*=\s*[""']?([\w\-:.]+)", RegexOptions.IgnoreCase);

    private Encoding _encodingDetected;
    private bool _bRunning;

    /// <summary>
    /// Null when no meta tag names an encoding that is known here.
    /// </summary>
    public Encoding EncodingDetected
    {
      get
      {
        return _encodingDetected;
      }
    }

    public void ProcessSource(TextReader textReader)
    {
      _encodingDetected = null;
      _bRunning = true;

      new HTMLParser().ProcessSource(textReader, this, () => _bRunning);
    }

    public void OnBegin(IHTMLParser htmlParser)
    {
    }

    public void OnEnd(IHTMLParser htmlParser)
    {
    }

    public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
    {
      switch (elementOpen.NameID)
      {
        case TagID.meta:
          {
            string strCharset = elementOpen.ParsedParameters["charset"];

            if (string.IsNullOrEmpty(strCharset) && string.Equals(elementOpen.ParsedParameters["http-equiv"], "Content-Type", StringComparison.OrdinalIgnoreCase))
            {
              var match = s_regexCharset.Match(elementOpen.ParsedParameters["content"] ?? string.Empty);
              if (match.Success) strCharset = match.Groups[1].Value;
            }

            if (!string.IsNullOrEmpty(strCharset))
            {
              try
              {
                _encodingDetected = Encoding.GetEncoding(strCharset.Trim());
                _bRunning = false;
              }
              catch (ArgumentException)
              {
                // An unknown name is passed over; a later meta tag may still name a known one.
              }
            }
          }

          break;
        case TagID.body:
          _bRunning = false;
          break;
      }
    }

    public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
    {
    }

    public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
    {
      if (elementClose.NameID == TagID.head) _bRunning = false;
    }

    public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
    {
    }

    public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
    {
    }
  }
}
