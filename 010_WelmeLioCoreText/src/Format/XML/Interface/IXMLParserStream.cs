namespace WelmeLio.Core.Text.Format.XML.Interface;

/// <summary>
/// Interface to the parser coming from the point of view from a callback
/// </summary>
public interface IXMLParserStream : IXMLParser
{
    /// <summary>
    /// Position in the source text.
    /// </summary>
    int SourcePosition
    {
        get;
    }
}
