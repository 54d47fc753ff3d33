/*
 * Turns plain text into a stream of HTML paragraph elements and feeds them to a processor, acting
 * as the parser that processors expect. Words from a word splitter are joined into a paragraph. A
 * null from the splitter ends the paragraph, which is then emitted as an open p, a text block and
 * a close p. Elements are produced lazily and counted as HTMLParser.DisperseElements pulls them.
 * The pre and post helpers keep TagStack in step, so processors see the p element. A call made
 * while a run is in progress on the same instance returns at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.Text.Parsing.Splitter.Parsed;

namespace WelmeLio.Core.WEB.Markup.HTML.Helper
{
  public class TextToHTMLSource : IHTMLParser
  {
    private bool _bProcessing;
    private readonly StackElement _tagStack;
    private FactStore _factStore;
    private bool _processInline;
    /// <summary>
    /// Incremented by _CountElements as each element is pulled, so it reflects only the elements
    /// actually consumed.
    /// </summary>
    private int _intElementCount;

    public TextToHTMLSource()
    {
      _tagStack = new StackElement();
    }

    public IElementStack TagStack { get { return _tagStack; } }
    /// <summary>
    /// Count of elements handed out by the current or last run.
    /// </summary>
    public int ElementCount { get { return _intElementCount; } }
    /// <summary>
    /// The store is created on first access.
    /// </summary>
    public FactStore MetaData { get { return _factStore ?? (_factStore = new FactStore()); } }

    public bool ProcessInline
    {
      get { return _processInline; }
      set { _processInline = value; }
    }

    public void ProcessSource(string strHTML, IHTMLProcessor htmlProcessor)
    {
      ProcessSource(strHTML, htmlProcessor, null);
    }

    public void ProcessSource(string strHTML, IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
    {
      using (StringReader textReader = new StringReader(strHTML))
      {
        ProcessSource(textReader, htmlProcessor, funcRunning);
      }
    }

    public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor)
    {
      ProcessSource(textReader, htmlProcessor, null);
    }

    public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
    {
      // Re-entry returns silently, so a nested call sends no events.
      if (_bProcessing)
        return;

      try
      {
        _bProcessing = true;
        _intElementCount = 0;

        // With ProcessInline set, only element events are sent, without OnBegin and OnEnd.
        if (!_processInline)
          htmlProcessor.OnBegin(this);

        // The chain is lazy: text is read from textReader only as DisperseElements asks for the
        // next element, and ElementCount grows during the call.
        HTMLParser.DisperseElements(this, _CountElements(_ProcessSource(textReader)), htmlProcessor, funcRunning);

        if (!_processInline)
          htmlProcessor.OnEnd(this);
      }
      finally
      {
        // Reset in finally, so an exception mid-run does not leave the instance refusing every
        // later call.
        _bProcessing = false;
      }
    }

    private IEnumerable<HTMLElement> _CountElements(IEnumerable<HTMLElement> enumElements)
    {
      foreach (HTMLElement element in enumElements)
      {
        _intElementCount++;
        yield return element;
      }
    }

    protected IEnumerable<HTMLElement> _ProcessSource(TextReader textReader)
    {
      TextSplitterWord word = new TextSplitterWord();
      StringBuilder sbPara = new StringBuilder();
      int wordCount = 0;

      foreach (string strPara in word.ProcessText(textReader))
      {
        // Consecutive breaks produce nothing, because an empty paragraph is skipped.
        if (strPara == null)
        {
          if (sbPara.Length > 0)
          {
            yield return PreProcessElement(new HTMLElementOpen(StructureType.TagOpen, TagID.p, TagID.p.ToString(), string.Empty));
            yield return new HTMLElementText(StructureType.Text, sbPara.ToString());
            yield return PostProcessElement(new HTMLElementClose(StructureType.TagClose, TagID.p, TagID.p.ToString(), string.Empty));

            sbPara.Length = 0;
            wordCount = 0;
          }
          continue;
        }

        // A space is added only between words and never before punctuation: "Hello", ",", "world"
        // becomes "Hello, world".
        if ((wordCount > 0) && (!strPara.IsPunctuation()))
          sbPara.Append(" ");

        sbPara.Append(strPara);
        wordCount += 1;
      }
      // Flushes the last paragraph when the text does not end with a break.
      if (sbPara.Length > 0)
      {
        yield return PreProcessElement(new HTMLElementOpen(StructureType.TagOpen, TagID.p, TagID.p.ToString(), string.Empty));
        yield return new HTMLElementText(StructureType.Text, sbPara.ToString());
        yield return PostProcessElement(new HTMLElementClose(StructureType.TagClose, TagID.p, TagID.p.ToString(), string.Empty));
      }
    }

    protected HTMLElement PreProcessElement(HTMLElement elementProcess)
    {
      // Only tags that have a close form are pushed, so void tags never stay on the stack.
      if (elementProcess is HTMLElementOpen
        && TagFormat.HasClose(elementProcess.NameID))
        _tagStack.Push(elementProcess);

      return elementProcess;
    }

    protected HTMLElement PostProcessElement(HTMLElement elementProcess)
    {
      HTMLElementClose elementClose = elementProcess as HTMLElementClose;
      // The stack is unwound to the matching tag only when the close has a corresponding open tag.
      if (elementClose != null)
        if (elementClose.HasOpenTag())
          _tagStack.PopUnwind(elementClose.NameID);
      return elementProcess;
    }
  }
}
