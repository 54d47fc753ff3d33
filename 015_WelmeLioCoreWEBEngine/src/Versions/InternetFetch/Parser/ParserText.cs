using System.IO;
using System.Text;
using WelmeLio.Core.WEB.Shared;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser
{
    /// <summary>
    /// Reads the content as text, in the encoding named by its byte order mark (UTF-8 without one).
    /// </summary>
    internal class ParserText : ParserBase
    {
        private StreamRollback _streamRollback;
        private TextReader _textReader;

        public ParserText(IResourceReaderBinary resourceReader) : base(resourceReader)
        {
        }

        /// <summary>
        /// Made on first use; the encoding is found before any text is read.
        /// </summary>
        public TextReader TextStream
        {
            get
            {
                if (_textReader == null)
                {
                    _streamRollback = new StreamRollback(ResourceReader.DataStream);

                    Encoding encoding = DetectEncoding(_streamRollback, Encoding.UTF8);

                    // Nothing is read again after this, so the bytes no longer need keeping.
                    _streamRollback.Rollback(0, true);
                    _textReader = new StreamReader(_streamRollback, encoding);
                }

                return _textReader;
            }
        }

        protected override void DisposeObject(bool bDirectCall)
        {
            if (bDirectCall && !Disposed)
            {
                _textReader?.Dispose();
                _textReader = null;
                _streamRollback = null;
            }

            base.DisposeObject(bDirectCall);
        }

        public override Encoding DetectEncoding(StreamRollback streamRollback, Encoding encodingDefault)
        {
            byte[] arrbyPreAmble = new byte[EncodingCache.Cache.PreAmbleMaxLength];
            int iLengthRead = 0;
            int iRead;

            while (iLengthRead < arrbyPreAmble.Length && (iRead = streamRollback.Read(arrbyPreAmble, iLengthRead, arrbyPreAmble.Length - iLengthRead)) > 0)
            {
                iLengthRead += iRead;
            }

            System.Array.Resize(ref arrbyPreAmble, iLengthRead);

            int iPreambleLength = 0;
            Encoding encodingFound = EncodingCache.Cache.GetBufferEncoding(arrbyPreAmble, ref iPreambleLength);

            streamRollback.Rollback(0, false);

            return encodingFound ?? encodingDefault;
        }
    }
}
