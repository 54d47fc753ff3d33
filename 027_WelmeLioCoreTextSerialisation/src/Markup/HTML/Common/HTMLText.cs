using System.Net;
using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Common
{
    /// <summary>
    /// Encodes text for HTML output and decodes HTML entities back to text.
    /// </summary>
    public static class HTMLText
    {
        public static string HtmlEncode(string strText)
        {
            return WebUtility.HtmlEncode(strText);
        }

        /// <summary>
        /// Encodes only the characters that would be read as markup: &amp;, &lt; and &gt;.
        /// </summary>
        public static string HtmlEncodeMin(string strText)
        {
            if (string.IsNullOrEmpty(strText))
                return strText;

            var sbOutput = new StringBuilder(strText.Length);
            foreach (char cText in strText)
            {
                switch (cText)
                {
                    case '&': sbOutput.Append("&amp;"); break;
                    case '<': sbOutput.Append("&lt;"); break;
                    case '>': sbOutput.Append("&gt;"); break;
                    default: sbOutput.Append(cText); break;
                }
            }
            return sbOutput.ToString();
        }

        public static string HtmlDecode(string strText)
        {
            if (string.IsNullOrEmpty(strText))
                return strText;

            return new HTMLTextDecoder().Decode(strText);
        }

        /// <summary>
        /// Gives the character of a named entity without "&amp;" and ";" (e.g. "amp"), or (char)0
        /// when the name is unknown.
        /// </summary>
        public static char DecodeSymbol(string strSymbol)
        {
            if (string.IsNullOrEmpty(strSymbol))
                return (char)0;

            string strEntity = "&" + strSymbol + ";";
            string strDecoded = WebUtility.HtmlDecode(strEntity);

            return (strDecoded != strEntity && strDecoded.Length == 1) ? strDecoded[0] : (char)0;
        }
    }
}
