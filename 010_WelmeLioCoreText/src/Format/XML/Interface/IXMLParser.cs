/*
 * Gives callbacks read-only access to a parser's element count and element stack.
 */
namespace WelmeLio.Core.Text.Format.XML.Interface;

public interface IXMLParser
{
    int ElementCount
    {
        get;
    }

    IElementStack TagStack
    {
        get;
    }
}
