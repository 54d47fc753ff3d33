/*
 * Reformats an XML string by streaming it through XMLParser into an XMLFormatter. The formatter
 * writes to a StringWriter over a StringBuilder, and the builder's text is returned once the
 * readers and writers are closed.
 */
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Format.XML.Formatting;
using WelmeLio.Core.Text.Format.XML.Parsing;

namespace WelmeLio.Core.Text.Format.XML.Helper {
    public static class XMLOutput {
        public static string    XMLFormat(this string xmlSource) {
            #region Input
                XMLParser   parser = new XMLParser();
                StringBuilder   sbOutput = new StringBuilder();
            #endregion
            #region Output
                using (StringReader textReader = new StringReader(xmlSource)) {
                    XMLFormatter formatter = new XMLFormatter();
                    using (StringWriter textWriter = new StringWriter(sbOutput)) {
                        formatter.SetTarget(textWriter);
                        // The run callback always returns true, so the parser never stops early
                        // and the whole source is formatted.
                        parser.ProcessSource(textReader, formatter, () => {
                                                                        return  true;
                                                                    });
                    }
                }
                return  sbOutput.ToString();
            #endregion
        }
    }
}
