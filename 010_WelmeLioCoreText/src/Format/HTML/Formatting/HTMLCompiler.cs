/*
 * Writes parse events back out as markup to a TextWriter. The open tag, close tag, directive and
 * comment events are rebuilt with ToMarkUp, while text events write their raw Content. With
 * AddLines set, a line break goes before each open tag, after each self-closing open tag and after
 * each close tag. Text, directives and comments are written with no breaks. WriteOpen and
 * WriteClose let a caller emit a bare tag outside the event flow.
 */
using System.IO;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
  public class HTMLCompiler : IHTMLProcessor
  {
    private readonly TextWriter _textWriter;
    private bool _addLines;

    public HTMLCompiler(TextWriter textWriter)
    {
      _textWriter = textWriter;
    }

    public bool AddLines
    {
      get { return _addLines; }
      set { _addLines = value; }
    }

    public void WriteOpen(TagID tagId)
    {
      // The element is built from the tag ID alone, so the written tag carries no attributes.
      HTMLElementOpen elementOpen = new HTMLElementOpen(ML.Elements.StructureType.TagOpen, tagId);
      _textWriter.Write(elementOpen.ToMarkUp());
    }

    public void WriteClose(TagID tagId)
    {
      HTMLElementClose elementClose = new HTMLElementClose(ML.Elements.StructureType.TagClose, tagId);
      _textWriter.Write(elementClose.ToMarkUp());
    }

    // IHTMLProcessor implementation.

    public void OnBegin(IHTMLParser htmlParser)
    {
    }

    public void OnEnd(IHTMLParser htmlParser)
    {
    }

    /// <summary>
    /// A self-closing tag also gets a break after it, because no close tag will follow to end its
    /// line.
    /// </summary>
    public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
    {
      if (_addLines)
        _textWriter.WriteLine();

      _textWriter.Write(elementOpen.ToMarkUp());

      if (bSingle && _addLines)
        _textWriter.WriteLine();
    }

    public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      // Content is written as is, not through ToMarkUp, unlike directives and comments.
      _textWriter.Write(elementText.Content);
    }

    public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
    {
      _textWriter.Write(elementClose.ToMarkUp());

      if (_addLines)
        _textWriter.WriteLine();
    }

    public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      _textWriter.Write(elementText.ToMarkUp());
    }

    public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      _textWriter.Write(elementText.ToMarkUp());
    }
  }
}
