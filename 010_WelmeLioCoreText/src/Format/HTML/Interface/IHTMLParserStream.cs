namespace WelmeLio.Core.Text.Format.HTML.Interface;

public interface IHTMLParserStream : IHTMLParser
{
    /// <summary>
    /// Position in the source text, for callers that read from a stream.
    /// </summary>
    int SourcePosition
    {
        get;
    }
}
