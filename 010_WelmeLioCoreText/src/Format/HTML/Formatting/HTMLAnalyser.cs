/*
 * Counts parse events while passing every event on to an optional wrapped processor. It counts
 * opening tags, closing tags, text blocks with their total length, and openings for each tag.
 * OnBegin resets all counters, so one instance can be reused across runs and the totals stay
 * readable after OnEnd. Tags whose NameID is Unknown are still counted per tag but are left out of
 * the opening and closing totals.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;

namespace WelmeLio.Core.Text.Format.HTML.Formatting
{
  public class HTMLAnalyser : IHTMLProcessor
  {
    private readonly IHTMLProcessor _htmlProcessor;

    private int _tagOpenCount;
    private int _tagCloseCount;
    private int _textCount;
    private int _textLength;
    private string _strName = string.Empty;
    /// <summary>
    /// Holds openings for each tag, including a TagID.Unknown key, so the sum of these counts can
    /// exceed OpenTagCount.
    /// </summary>
    private readonly Dictionary<TagID, int> _elementCount = new Dictionary<TagID, int>();

    public HTMLAnalyser()
    {
      _htmlProcessor = null;
    }

    public HTMLAnalyser(IHTMLProcessor htmlProcessor)
    {
      _htmlProcessor = htmlProcessor;
    }

    public string Name { get { return _strName; } set { _strName = value; } }
    public IHTMLProcessor Output { get { return _htmlProcessor; } }
    public int OpenTagCount { get { return _tagOpenCount; } }
    public int CloseTagCount { get { return _tagCloseCount; } }
    public int TextCount { get { return _textCount; } }
    public int TextLength { get { return _textLength; } }

    /// <summary>
    /// TryGetValue leaves iCount at 0 on a miss, so a tag never seen since the last OnBegin reports
    /// 0.
    /// </summary>
    public int ElementCount(TagID tagID)
    {
      int iCount = 0;
      _elementCount.TryGetValue(tagID, out iCount);
      return iCount;
    }


    public void OnBegin(IHTMLParser htmlParser)
    {
      // Resetting here keeps counts from one run out of the next; without it, the totals would
      // keep adding up.
      _tagOpenCount = 0;
      _tagCloseCount = 0;
      _textCount = 0;
      _textLength = 0;
      _elementCount.Clear();

      // The parameterless constructor leaves no downstream processor, so every forward is guarded
      // against null.
      if (_htmlProcessor != null)
        _htmlProcessor.OnBegin(htmlParser);
    }

    public void OnEnd(IHTMLParser htmlParser)
    {
      if (_htmlProcessor != null)
        _htmlProcessor.OnEnd(htmlParser);
    }
    public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
    {
      int iCount = 0;

      // A missing key leaves iCount at 0, so the first p stores 1 and the second stores 2.
      _elementCount.TryGetValue(elementOpen.NameID, out iCount);
      _elementCount[elementOpen.NameID] = ++iCount;

      if (elementOpen.NameID != TagID.Unknown)
        _tagOpenCount += 1;

      if (_htmlProcessor != null)
        _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
    }

    public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      _textCount += 1;
      // Lengths add up across blocks: blocks with a ContentSize of 5 and 7 give a TextLength of
      // 12.
      _textLength += elementText.ContentSize;

      if (_htmlProcessor != null)
        _htmlProcessor.OnTextBlock(htmlParser, elementText);
    }

    public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
    {
      if (elementClose.NameID != TagID.Unknown)
        _tagCloseCount += 1;

      if (_htmlProcessor != null)
        _htmlProcessor.OnCloseTag(htmlParser, elementClose);
    }

    public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      if (_htmlProcessor != null)
        _htmlProcessor.OnDirective(htmlParser, elementText);
    }

    public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      if (_htmlProcessor != null)
        _htmlProcessor.OnComment(htmlParser, elementText);
    }
  }
}
