/*
 * Builds a complete HTML page in an in-memory buffer. The first write through Output opens the
 * document and emits a head whose style sheet comes from the border, spacing, background colour
 * and font settings. The Write helpers then append body content. GetBody and GetEncodedBody close
 * the document if needed and return the whole buffer, optionally clearing it, while CompileMessage
 * does open, write, close and read in one call. Two flags track open and closed state, and only
 * ClearBuffer resets both flags together with the buffer.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Extensions;
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace WelmeLio.Core.WEB
{
    public class HtmlDocumentCompiler
    {
        /// <summary>
        /// Writer over _swBuffer; everything written through Output lands in that builder, so
        /// setting the builder's Length to zero empties the document.
        /// </summary>
        private readonly    StringWriter            _htwOutput;
        private readonly    StringBuilder           _swBuffer;
        private             bool                    _bDocumentOpen      = false;
        private             bool                    _bDocumentClosed    = false;
        /// <summary>
        /// Body margin in pixels. It is read only when OpenDocument writes the head, so changes
        /// after the document is open affect only the next document.
        /// </summary>
        private             int                     _intBorder          = 5;
        /// <summary>
        /// Bottom margin in pixels for p and table elements, likewise read only when the head is
        /// written.
        /// </summary>
        private             int                     _intParagraphSpacing= 5;
        private             Color                   _colBackground      = Color.White;
        private             Font                    _fntText            = new Font("Arial", 10f);

        public HtmlDocumentCompiler()
        {
            _swBuffer 	    = new StringBuilder();
            _htwOutput 	    = new StringWriter(_swBuffer);
            // Fixes WriteLine to CRLF so the output is the same on every platform.
            _htwOutput.NewLine = "\r\n";
        }

        public  int                 PageBorder
        {
            get
            {
                return _intBorder;
            }

            set
            {
                _intBorder = value;
            }
        }

        public  int                 ParagraphSpacing
        {
            get
            {
                return _intParagraphSpacing;
            }

            set
            {
                _intParagraphSpacing = value;
            }
        }

        public  Color               BackgroundColor
        {
            get
            {
                return _colBackground;
            }

            set
            {
                _colBackground = value;
            }
        }

        public  Font                TextFont
        {
            get
            {
                return _fntText;
            }

            set
            {
                _fntText = value;
            }
        }

        public  TextWriter          Output
        {
            get
            {
                // Lazy open: the first access writes the head. OpenDocument itself reads Output,
                // which only works because it sets _bDocumentOpen before writing; otherwise this
                // getter would call it again without end. After a close, writes are refused until
                // ClearBuffer or OpenDocument resets _bDocumentClosed.
                if ( ! _bDocumentOpen ) OpenDocument();
                if ( _bDocumentClosed ) throw new InvalidOperationException("The document has been closed.");
                return _htwOutput;
            }
        }

        public  string              CompileMessage(string strMessage, bool bHTML)
        {
            // OpenDocument is called directly and writes a head without checking the buffer. This
            // method therefore expects an empty buffer, as left by a new instance, ClearBuffer or
            // an earlier CompileMessage whose GetBody(true) cleared it.
            OpenDocument();
            if ( bHTML )
            {
                WriteHTML(strMessage);
            }
            else
            {
                WriteTextLines(strMessage, true);
            }
            // Closing here sets _bDocumentClosed, so GetBody skips its own close and only returns
            // and clears the buffer.
            CloseDocument();
            return GetBody(true);
        }

        /// <summary>
        /// Resets both flags, so the next Output access writes a new head. GetBody(true) clears
        /// only the text and leaves _bDocumentClosed set, after which Output throws until this
        /// method is called.
        /// </summary>
        public  void                ClearBuffer()
        {
            _bDocumentOpen      = false;
            _bDocumentClosed    = false;
            _swBuffer.Length    = 0;
        }

        public  string              GetBody()
        {
            return GetBody(false);
        }

        public  string              GetBody(bool bClearBuffer)
        {
            string      strBufer;

            // Closes on demand. If the document was never opened, CloseDocument's access to Output
            // opens it first, so an untouched compiler returns a complete empty page.
            if ( ! _bDocumentClosed )
            {
                CloseDocument();
            }
            strBufer = _swBuffer.ToString();
            if ( bClearBuffer )
            {
                _swBuffer.Length    = 0;
            }
            return strBufer;
        }

        public  string              GetEncodedBody(bool bClearBuffer)
        {
            string      strBufer;
            byte[]      abyData;

            if ( ! _bDocumentClosed )
            {
                CloseDocument();
            }
            // The full page is turned into UTF-8 bytes and then into Base64; for example, the text
            // "Hi" encodes as "SGk=".
            abyData     = Encoding.UTF8.GetBytes(_swBuffer.ToString());
            strBufer    = Convert.ToBase64String(abyData);
            if ( bClearBuffer )
            {
                _swBuffer.Length    = 0;
            }
            return strBufer;
        }

        public void WriteHTML(string strMessage)
        {
            Output.Write(strMessage);
        }

		public void WriteTextLines(string strMessage, bool bEncoded)
		{
            string[]    astrLines;

            // Splits on CR and LF separately, so "a\r\nb" yields "a", "", "b". The empty entries
            // are skipped below, which also drops blank lines and leaves one paragraph per
            // non-empty line.
            astrLines = strMessage.Split(new char[] {'\r', '\n'} );
            foreach ( string strLine in astrLines )
            {
                if ( ! string.IsNullOrEmpty(strLine) )
                {
                    Output.WriteLine("<p>");
                    // bEncoded chooses whether the line is HTML-encoded or written unchanged as
                    // markup.
                    if ( bEncoded )
                    {
                        Output.Write(HTMLText.HtmlEncode(strLine));
                    }
                    else
                    {
                        Output.Write(strLine);
                    }
                    Output.WriteLine("</p>");
                }
            }
        }

        public void WriteText(string strName)
        {
            Output.Write(HTMLText.HtmlEncode(strName));
        }

		public void WriteLink(string strURL, string strName)
		{
			Output.Write("<a href=\"");
			// The URL is HTML-encoded for the attribute, and the link text is HTML-encoded too.
			Output.Write(System.Net.WebUtility.HtmlEncode(strURL));
			Output.Write("\">");
			Output.Write(HTMLText.HtmlEncode(strName));
            // WriteLine ends the anchor with a line break, unlike the Write-based text helpers.
            Output.WriteLine("</a>");
        }
		
		public void TableOpen()
		{
			// Only opens the table. The caller writes rows and cells through Output, and
			// TableClose must follow to balance it.
			Output.WriteLine("<table width=\"100%\" border=\"0\">");
		}
		
		public void TableClose()
		{
			Output.WriteLine("</table>");
		}

        protected bool IsValueEmpty(object objTest)
        {
            // A string counts as empty when it is null or ""; any other object counts as empty
            // only when null, so a boxed 0 is not empty.
            if ( objTest is string )
                return String.IsNullOrEmpty((string)objTest);
            else
                return (objTest == null);
        }

        private void OpenDocument()
        {
            string      strFontCSS  = MakeFontCSS(_fntText, false);
            string      strFontCSSS = MakeFontCSS(_fntText, true);

            // Both flags must be set before the first Output access below, since the getter would
            // otherwise reopen the document or throw.
            _bDocumentOpen      = true;
            _bDocumentClosed    = false;
            Output.WriteLine("<Html>");
            Output.WriteLine("<Head>");
            Output.WriteLine("<Style>");
            Output.Write    ("body { padding: 0px; ");
			Output.Write    ("margin: ");
			Output.Write    (_intBorder);
			Output.Write    ("px; background-color: ");
			// ColorTranslator writes named colours by name and other colours as #RRGGBB.
			Output.Write    (ColorTranslator.ToHtml(_colBackground));
			Output.WriteLine("; }");
            Output.Write    ("body, a, td { ");
			Output.Write    (strFontCSS);
			Output.WriteLine(" }");
            // The paragraph spacing becomes the bottom margin of p and table; the default 5 gives
            // margin-bottom: 5px.
            Output.Write    ("p, table { margin-top: 0px; margin-left: 0px; margin-right: 0px; margin-bottom: ");
			Output.Write    (_intParagraphSpacing);
			Output.Write    ("px; }");
            Output.WriteLine("div, td { margin: 0px; }");
            Output.WriteLine("ul, li { margin-top: 0px; margin-bottom: 0px; }");
            Output.Write    ("td { text-align: left; vertical-align: top; }");
			Output.WriteLine("</Style>");
            Output.WriteLine("</Head>");
            Output.WriteLine("<Body>");
        }

        private void CloseDocument()
        {
            // The closing tags go through Output before _bDocumentClosed is set; in the reverse
            // order the getter would throw.
            Output.WriteLine("</Body>");
            Output.WriteLine("</Html>");
            _bDocumentClosed    = true;
        }

        /// <summary>
        /// Returns CSS declarations such as font-family: 'Arial'; for the default font and, when
        /// bWithSize is true, also font-size: 10pt;.
        /// </summary>
        private string MakeFontCSS(Font fntSource, bool bWithSize)
        {
            StringBuilder   sbFontCSS   = new StringBuilder();
            sbFontCSS.Append("font-family: '");
            sbFontCSS.Append(fntSource.FontFamily.Name);
            sbFontCSS.Append("'; ");
            if ( bWithSize )
            {
                sbFontCSS.Append("font-size: ");
                sbFontCSS.Append(fntSource.Size);
                sbFontCSS.Append("pt; ");
            }
    
            return sbFontCSS.ToString();
        }
    }
}
