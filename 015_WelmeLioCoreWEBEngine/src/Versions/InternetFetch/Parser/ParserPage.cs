/*
 * Picks the text encoding for an HTML page. It starts from the base text parser's guess, then
 * decodes the stream with that guess so an HTML pre-parser can look for an encoding the page
 * declares, and prefers that one when found.
 */
using System.IO;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using System.Text;
using WelmeLio.Core.WEBEngine.Shared;

/**
 * Parser for HTML page - a derivation of a text parser.
 */
namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser
{
    internal class ParserPage : ParserText
    {
        public ParserPage(IResourceReaderBinary resourceReader) : base(resourceReader)
        {
            // Left blank intentionally
        }

        protected override void DisposeObject(bool bDirectCall)
        {
            base.DisposeObject(bDirectCall);
        }

        #region ParserBase Implementation

        public override Encoding DetectEncoding(StreamRollback streamRollback, Encoding encodingDefault)
        {
            Encoding encodingPre = base.DetectEncoding(streamRollback, encodingDefault);
            Encoding encodingApplied = null;

            // The final true keeps the stream open after the reader is disposed, so it can still
            // be rolled back. The false turns off byte-order-mark detection, so the reader decodes
            // with the base guess.
            using (StreamReader streamReader = new StreamReader(streamRollback, encodingPre, false, 1024, true))
            {
                HTMLPreParser preParser = new HTMLPreParser();
                preParser.ProcessSource(streamReader);
                encodingApplied = preParser.EncodingDetected;
            }

            // The pre-parse has consumed the stream, so it is rolled back and the content can be
            // read again with the chosen encoding.
            streamRollback.Rollback(0, false);

            // If the page declares nothing, the pre-parser gives null and the base guess is kept.
            return encodingApplied ?? encodingPre;
        }

        #endregion ParserBase Implementation
    }
}
