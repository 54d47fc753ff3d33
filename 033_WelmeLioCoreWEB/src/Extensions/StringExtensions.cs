using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;

namespace WelmeLio.Core.WEB.Extensions
{
  public static class StringExtensions
  {
    /// <summary>
    /// The text with HTML's reserved characters written as entities.
    /// </summary>
    public static string HtmlEncode(this string strText)
    {
      return HTMLText.HtmlEncode(strText);
    }
  }
}
