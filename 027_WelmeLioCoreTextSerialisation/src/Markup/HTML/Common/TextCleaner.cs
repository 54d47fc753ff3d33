/*
 * Normalises text taken from HTML in three optional steps that always run in the same order:
 * HTML-decode, trim space, tab, CR and LF from both ends, then replace each run of whitespace with
 * one space. The collapse step is on exactly when a compiled regex is held, so setting
 * CollapseSpaceCenter creates the regex or drops it.
 */
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Common
{
    public class TextCleaner
    {
        private bool _bDecodeInput = true;
        private bool _bRemoveSpaceEnds = true;
        private Regex _reWhiteSpace = null;
        private readonly char[] _acTrim = new[] { ' ', '\t', '\n', '\r' };

        public bool DecodeInput { get { return _bDecodeInput; } set { _bDecodeInput = value; } }
        public bool RemoveSpaceEnds { get { return _bRemoveSpaceEnds; } set { _bRemoveSpaceEnds = value; } }
        public bool CollapseSpaceCenter
        {
            get { return _reWhiteSpace != null; }
            set
            {
                if (value)
                {
                    if (_reWhiteSpace == null)
                        _reWhiteSpace = new Regex( @"\s+", RegexOptions.IgnoreCase | RegexOptions.Compiled );
                }
                else
                {
                    _reWhiteSpace = null;
                }
            }
        }

        public string CleanText( string strText )
        {
            if (string.IsNullOrEmpty( strText ))
                return string.Empty;

            string strTrimmed = strText;

            // Decoding runs first, so the trimming and collapsing below work on the decoded text.
            if (_bDecodeInput)
                strTrimmed = HTMLText.HtmlDecode( strText );

            if (_bRemoveSpaceEnds)
                strTrimmed = strTrimmed.Trim( _acTrim ) ;

            // Example with all steps on: "  a \t\n b " trims to "a \t\n b", then collapses to "a
            // b". With trimming off, any whitespace run at either end still collapses to one
            // space.
            if (_reWhiteSpace != null)
                strTrimmed = _reWhiteSpace.Replace( strTrimmed, " " );

            return strTrimmed;
        }
    }
}
