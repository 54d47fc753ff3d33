/*
 * Lets an object expose the XMLElement it holds through one read-only property.
 */
using WelmeLio.Core.Text.Format.XML.Elements;

namespace WelmeLio.Core.Text.Format.XML.Interface;

public interface IElementWrapper
{
    XMLElement Element
    {
        get;
    }
}
