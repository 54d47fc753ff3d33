/*
 * Lets an object expose the HTMLElement it holds through one read-only property.
 */
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Interface;
public interface IElementWrapper
{
    HTMLElement Element
    {
        get;
    }
}
