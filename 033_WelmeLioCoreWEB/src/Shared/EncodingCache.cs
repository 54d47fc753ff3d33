using System.Text;
using WelmeLio.Core.Text.TextFile;

namespace WelmeLio.Core.WEB.Shared
{
    /// <summary>
    /// The encodings that a byte order mark can name, as 010's TextFileEncoding detects them.
    /// </summary>
    public class EncodingCache
    {
        private static readonly EncodingCache s_cache = new EncodingCache();

        private EncodingCache()
        {
        }

        public static EncodingCache Cache
        {
            get { return s_cache; }
        }

        /// <summary>
        /// The longest preamble TextFileEncoding.DetectBOMEncoding tests (UTF-32).
        /// </summary>
        public int PreAmbleMaxLength
        {
            get { return 4; }
        }

        /// <summary>
        /// The encoding whose preamble starts the buffer, or null; iPreambleLength is set to the
        /// preamble length (0 when there is none).
        /// </summary>
        public Encoding GetBufferEncoding(byte[] buffer, ref int iPreambleLength)
        {
            if (TextFileEncoding.DetectBOMEncoding(buffer, buffer.Length, out TextFileEncoding.EncodingSupported encodingHeader, out iPreambleLength))
                return TextFileEncoding.CreateEncoding(encodingHeader, false);

            return null;
        }
    }
}
