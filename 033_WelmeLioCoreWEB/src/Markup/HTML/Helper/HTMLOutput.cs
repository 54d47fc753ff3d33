/*
 * Reformats an HTML string by running it through the parser with a formatter as the processor; the
 * formatter writes into a StringWriter over a StringBuilder, whose text is returned.
 */
using System.IO;
using System.Text;

using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;

namespace WelmeLio.Core.WEB.Markup.HTML.Helper
{
    public static class HTMLOutput
    {
        public static string HTMLFormat(this string htmlSource)
        {
            HTMLParser htmlParser = new HTMLParser();

            StringBuilder builder = new StringBuilder();
            HTMLFormatter htmlFormatter = new HTMLFormatter();
            using (var reader = new StringReader(htmlSource))
            using (var writer = new StringWriter(builder))
            {
                // SetTarget has to come before ProcessSource so the formatter already has its
                // writer when the parser's callbacks arrive.
                htmlFormatter.SetTarget(writer);
                htmlParser.ProcessSource(reader, htmlFormatter, () => true);
            }

            return builder.ToString();
        }
    }
}
