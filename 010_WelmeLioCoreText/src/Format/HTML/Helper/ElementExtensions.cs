/*
 * Reads a named attribute from an element, returning an empty string for any element that is not
 * an open tag.
 */
using WelmeLio.Core.Text.Format.HTML.Elements;

namespace WelmeLio.Core.Text.Format.HTML.Helper
{
  public static class ElementExtensions
  {
    public static string GetAttribute(this HTMLElement htmlElement, string attributeName)
    {
      HTMLElementOpen elementOpen = htmlElement as HTMLElementOpen;
      return elementOpen != null ? elementOpen.ParsedParameters[attributeName] : string.Empty;
    }
  }
}
