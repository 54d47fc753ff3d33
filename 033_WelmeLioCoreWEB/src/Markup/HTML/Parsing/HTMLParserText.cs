using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Parsing.Splitter.Parsed;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Parsing;

/// <summary>
/// Parses plain text into paragraph Elements.
/// </summary>
public class HTMLParserText : IHTMLParser
{
    private bool _bProcessing;

    private readonly StackElement _tagStack;

    /// <summary>
    /// Constructor for HTMLParserText.
    /// </summary>
    public HTMLParserText()
    {
        _tagStack = new StackElement();
    }

    /// <summary>
    /// Returns a reference to the tag scope stack
    /// </summary>
    public IElementStack TagStack => _tagStack;

    private FactStore? _factStore;

    private int _intElementCount;

    /// <summary>
    /// Count of elements handed out by the current or last run.
    /// </summary>
    public int ElementCount => _intElementCount;

    /// <inheritdoc />
    public FactStore MetaData => _factStore ??= new FactStore();

    /// <summary>
    /// Source string to convert and run processes on.
    /// </summary>
    /// <param name="strHTML"></param>
    /// <param name="htmlProcessor"></param>
    public void ProcessSource(string strHTML, IHTMLProcessor htmlProcessor)
    {
        ProcessSource(strHTML, htmlProcessor, null);
    }

    /// <summary>
    /// Source string to convert and run processes on.
    /// </summary>
    /// <param name="strHTML"></param>
    /// <param name="htmlProcessor"></param>
    /// <param name="funcRunning">Optional function flow control processing, (return true/false to continue/break processing)</param>
    public void ProcessSource(string strHTML, IHTMLProcessor htmlProcessor, Func<bool>? funcRunning)
    {
        // The reader is disposed only after the whole stream has been dispersed, because the
        // element sequence is lazy.
        using var streamReader = new StringReader(strHTML);
        ProcessSource(streamReader, htmlProcessor, funcRunning);
    }

    /// <summary>
    /// Source string to convert and run processes on.
    /// </summary>
    /// <param name="textReader"></param>
    /// <param name="htmlProcessor"></param>
    public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor)
    {
        ProcessSource(textReader, htmlProcessor, null);
    }

    /// <summary>
    /// Source string to convert and run processes on.
    /// </summary>
    /// <param name="textReader"></param>
    /// <param name="htmlProcessor"></param>
    /// <param name="funcRunning">Optional function flow control processing, (return true/false to continue/break processing)</param>
    public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor, Func<bool>? funcRunning)
    {
        // A call made while a run is in progress, such as from a processor callback, returns
        // without doing anything rather than interleaving two streams.
        if (_bProcessing) return;

        try
        {
            _bProcessing = true;
            _intElementCount = 0;

            htmlProcessor.OnBegin(this);

            // OnEnd is reached only if dispersal returns normally; an exception skips it.
            HTMLParser.DisperseElements(this, _ProcessSource(textReader), htmlProcessor, funcRunning);

            htmlProcessor.OnEnd(this);
        }
        finally
        {
            // Resetting in finally lets the parser be used again even after a processor throws.
            _bProcessing = false;
        }
    }



    /// <summary>
    /// Lazy iterator: nothing is read from the reader until the consumer enumerates, so the reader
    /// must stay open for the whole enumeration. A null word from the splitter marks a paragraph
    /// break; other words are concatenated as given, with no separator added.
    /// </summary>
    protected IEnumerable<HTMLElement> _ProcessSource(TextReader textReader)
    {
        var splitter = new TextSplitterWord();
        var sbPara = new StringBuilder();
        foreach (string? strWord in splitter.ProcessText(textReader))
        {
            if (strWord is null)
            {
                // Consecutive breaks, or a break before any text, produce no empty paragraph.
                if (sbPara.Length > 0)
                {
                    yield return PreProcessElement(new HTMLElementOpen(StructureType.TagOpen, TagID.p, TagID.p.ToString(), string.Empty));
                    _intElementCount++;
                    yield return new HTMLElementText(StructureType.Text, sbPara.ToString());
                    yield return PostProcessElement(new HTMLElementClose(StructureType.TagClose, TagID.p, TagID.p.ToString(), string.Empty));
                    // Clearing keeps the builder's buffer for reuse by the next paragraph.
                    sbPara.Length = 0;
                }
            }
            else
            {
                sbPara.Append(strWord);
            }
        }
        // Text after the last break still needs its own paragraph. Empty input yields no elements
        // at all.
        if (sbPara.Length > 0)
        {
            yield return PreProcessElement(new HTMLElementOpen(StructureType.TagOpen, TagID.p, TagID.p.ToString(), string.Empty));
            _intElementCount++;
            yield return new HTMLElementText(StructureType.Text, sbPara.ToString());
            yield return PostProcessElement(new HTMLElementClose(StructureType.TagClose, TagID.p, TagID.p.ToString(), string.Empty));
        }
    }

    protected HTMLElement PreProcessElement(HTMLElement elementProcess)
    {
        _intElementCount++;
        // Only open tags that take a close are pushed, so the stack holds only scopes that can be
        // unwound.
        if (elementProcess is HTMLElementOpen && TagFormat.HasClose(elementProcess.NameID))
        {
            _tagStack.Push(elementProcess);
        }
        return elementProcess;
    }

    protected HTMLElement PostProcessElement(HTMLElement elementProcess)
    {
        _intElementCount++;
        if (elementProcess is HTMLElementClose htmlElementClose)
        {
            // The close tag is linked to its open tag before the stack is unwound to the matching
            // name, keeping open and close pairs balanced.
            htmlElementClose.OpenTag = _tagStack.FindMatching(htmlElementClose.NameID) as HTMLElementOpen;
            if (htmlElementClose.HasOpenTag())
                _tagStack.PopUnwind(htmlElementClose.NameID);
        }
        return elementProcess;
    }

}
