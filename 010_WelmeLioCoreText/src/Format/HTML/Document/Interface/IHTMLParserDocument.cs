using WelmeLio.Core.Text.Format.HTML.Interface;

namespace WelmeLio.Core.Text.Format.HTML.Document.Interface
{
    /// <summary>
    /// A parser whose input comes from an existing node and document.
    /// </summary>
    public interface IHTMLParserDocument : IHTMLParser
    {
        IHTMLNode SourceNode { get; }
        HTMLDocument SourceDocument { get; }
    }
}
