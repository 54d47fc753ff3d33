/*
 * Reads a named attribute from a parsed element; only opening tags carry parsed parameters, so any
 * other kind of element yields an empty string.
 */
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Helper
{
    public static class ElementExtensions
    {
        public static string GetAttribute(this HTMLElement htmlElement, string attributeName)
        {
            HTMLElementOpen elementOpen = htmlElement as HTMLElementOpen;
            if (elementOpen != null)
                return elementOpen.ParsedParameters[attributeName];

            return string.Empty;
        }
    }
}
