using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface
{
  /// <summary>
  /// Defines a processor that formats an element in some way
  ///  in the case of a formatter is would be output it back into a text stream
  ///  in the case of a renderer it would output it to a grpahics context
  /// </summary>
  public interface IHTMLProcessor
  {
    /// <summary>
    /// Start of the document
    /// </summary>
    /// <param name="htmlParser"></param>
    void OnBegin( IHTMLParser htmlParser );

    /// <summary>
    /// End of the document
    /// </summary>
    /// <param name="htmlParser"></param>
    void OnEnd( IHTMLParser htmlParser );

    /// <summary>
    /// Format the start of an element <tag> or <tag/>
    /// </summary>
    /// <param name="htmlParser"></param>
    void OnOpenTag( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle );

    /// <summary>
    /// Format a block of text between elements
    /// </summary>
    /// <param name="htmlParser"></param>
    void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText );

    /// <summary>
    /// Format the end of an element </tag>
    /// </summary>
    /// <param name="htmlParser"></param>
    void OnCloseTag( IHTMLParser htmlParser, HTMLElementClose elementClose );

    /// <summary>
    /// Format a directive element <? ?>
    /// </summary>
    /// <param name="htmlParser"></param>
    void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText );

    /// <summary>
    /// Format a comment element <! -- -->
    /// </summary>
    /// <param name="htmlParser"></param>
    void OnComment( IHTMLParser htmlParser, HTMLElementText elementText );
  }
}
