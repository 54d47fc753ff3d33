/*
 * Gives callbacks read-only access to a parser's element count, its element stack and its
 * FactStore metadata.
 */
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.WEB.Markup.HTML.Interface;

public interface IHTMLParser
{
    int ElementCount
    {
        get;
    }

    IElementStack TagStack
    {
        get;
    }

    FactStore MetaData
    {
        get;
    }
}
