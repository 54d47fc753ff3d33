/*
 * Recognises gzip data either by its file name suffix or by the first bytes of a stream, and
 * strips that suffix from names.
 */
using System;
using System.IO;
using System.Linq;

namespace WelmeLio.Core.IO.Helper
{
    public static class CompressionHelper
    {
        #region Static Methods
        public static bool IsCompressedFileName(this string fileName)
        {
            if (String.IsNullOrEmpty(fileName)) return false;

            // The suffix checks ignore case, so "LOG.GZ" counts.
            return fileName.EndsWith(".gz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".gzip", StringComparison.OrdinalIgnoreCase);
        }

        public static string RemoveCompressedExtension(this string fileName)
        {
            if (String.IsNullOrEmpty(fileName)) return String.Empty;

            // For example, "data.tar.GZ" becomes "data.tar". Null or empty input gives the empty
            // string.
            if (fileName.EndsWith(".gz", StringComparison.OrdinalIgnoreCase))
                return fileName.Remove(fileName.Length - ".gz".Length);

            if (fileName.EndsWith(".gzip", StringComparison.OrdinalIgnoreCase))
                return fileName.Remove(fileName.Length - ".gzip".Length);

            return fileName;
        }

        public static bool IsPossiblyGZippedStream(this Stream streamCheck)
        {
            byte[] buf = new byte[3];
            // Reads three bytes and leaves the stream advanced past them; a short read returns
            // false. Callers that reuse the stream need to rewind it.
            if (streamCheck.Read(buf, 0, buf.Length) != buf.Length)
                return false;

            return GZipHeaderBytes.SequenceEqual(buf);
        }

        private static readonly byte[] GZipHeaderBytes = new byte[] { 0x1f, 0x8b, 0x08 };
        #endregion
    }
}
