using System.Security;
using System.Text;
using System.Xml;

namespace WelmeLio.Core.Text.Format.XML
{
    /// <summary>
    /// Makes text fit to be written as XML content or attribute values.
    /// </summary>
    public static class XmlSerialization
    {
        /// <summary>
        /// Removes the characters XML 1.0 does not allow (control characters other than tab, CR
        /// and LF, lone surrogates, U+FFFE and U+FFFF). Null gives null.
        /// </summary>
        public static string CleanXmlString(string strSource)
        {
            if (string.IsNullOrEmpty(strSource))
                return strSource;

            StringBuilder sbClean = null;
            for (int intIndex = 0; intIndex < strSource.Length; intIndex++)
            {
                char cSource = strSource[intIndex];
                bool bPair = char.IsHighSurrogate(cSource) && intIndex + 1 < strSource.Length
                             && XmlConvert.IsXmlSurrogatePair(strSource[intIndex + 1], cSource);
                if (XmlConvert.IsXmlChar(cSource) || bPair)
                {
                    sbClean?.Append(cSource);
                    if (bPair)
                        sbClean?.Append(strSource[++intIndex]);
                }
                else if (sbClean == null)
                {
                    // Copied only once the first bad character is met, so clean text is returned as is.
                    sbClean = new StringBuilder(strSource, 0, intIndex, strSource.Length);
                }
            }
            return sbClean == null ? strSource : sbClean.ToString();
        }

        /// <summary>
        /// Escapes &amp;, &lt;, &gt;, quote and apostrophe as entities.
        /// </summary>
        public static string EncodeXmlString(string strSource)
        {
            return SecurityElement.Escape(strSource);
        }
    }
}
