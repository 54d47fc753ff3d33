/*
 * Adds a string extension that reformats HTML source. It parses the source and sends every event
 * to an HTMLFormatter that writes into a StringBuilder, then returns the collected text.
 */
using System.Text;
using WelmeLio.Core.Text.Format.HTML.Formatting;
using WelmeLio.Core.Text.Format.HTML.Parsing;

namespace WelmeLio.Core.Text.Format.HTML.Helper
{
  public static class HTMLOutput
  {
    public static string HTMLFormat(this string htmlSource)
    {
      HTMLParser htmlParser = new HTMLParser();
      HTMLFormatter formatter;

      StringBuilder sb = new StringBuilder();

      using (System.IO.StringReader strReader = new System.IO.StringReader(htmlSource))
      using (System.IO.StringWriter strWriter = new System.IO.StringWriter(sb))
      {
        formatter = new HTMLFormatter();
        formatter.SetTarget(strWriter);

        htmlParser.ProcessSource(strReader, formatter,
          delegate()
          {
            // Always returning true means the parse never stops early.
            return true; // keep going...
          });
      }
      // The StringBuilder keeps its text after the StringWriter is disposed.
      return sb.ToString();
    }
  }
}
