using System.Linq;
using System.Text;

namespace WelmeLio.Core.WEB.Shared
{
    /// <summary>
    /// The encodings that a byte order mark can name, with their preambles read once.
    /// </summary>
    public class EncodingCache
    {
        private static readonly EncodingCache s_cache = new EncodingCache();

        private readonly Encoding[] _encodings;
        private readonly byte[][] _preambles;
        private readonly int _intPreAmbleMaxLength;

        private EncodingCache()
        {
            // Longest preambles first, so UTF-32 LE (FF FE 00 00) is not taken for UTF-16 LE (FF FE).
            _encodings = new[] { Encoding.UTF32, new UTF32Encoding(true, true), Encoding.UTF8, Encoding.Unicode, Encoding.BigEndianUnicode };
            _preambles = _encodings.Select(encoding => encoding.GetPreamble()).ToArray();
            _intPreAmbleMaxLength = _preambles.Max(preamble => preamble.Length);
        }

        public static EncodingCache Cache
        {
            get { return s_cache; }
        }

        public int PreAmbleMaxLength
        {
            get { return _intPreAmbleMaxLength; }
        }

        /// <summary>
        /// The encoding whose preamble starts the buffer, or null; iPreambleLength is set to the
        /// preamble length (0 when there is none).
        /// </summary>
        public Encoding GetBufferEncoding(byte[] buffer, ref int iPreambleLength)
        {
            for (int i = 0; i < _encodings.Length; i++)
            {
                var preamble = _preambles[i];

                if (preamble.Length == 0 || preamble.Length > buffer.Length) continue;

                int j = 0;
                while (j < preamble.Length && preamble[j] == buffer[j]) j++;

                if (j == preamble.Length)
                {
                    iPreambleLength = preamble.Length;
                    return _encodings[i];
                }
            }

            iPreambleLength = 0;
            return null;
        }
    }
}
