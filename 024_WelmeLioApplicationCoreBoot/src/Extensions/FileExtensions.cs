using System;
using System.IO;
using System.Text;

namespace WelmeLio.ApplicationCore.Boot.Extensions
{
    public static class FileExtensions
    {
        /// <summary>
        /// The last intCount pieces of the file, split at strSeparator and joined by it again; a missing file gives "".
        /// The file is read shared, so a log still open for writing can be read.
        /// </summary>
        public static string ReadEndTokens(this string strFileName, int intCount, Encoding encoding, string strSeparator)
        {
            if (!File.Exists(strFileName))
                return string.Empty;

            string[] astrTokens;
            using (var stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream, encoding))
                astrTokens = reader.ReadToEnd().Split(new[] { strSeparator }, StringSplitOptions.None);

            int intStart = Math.Max(0, astrTokens.Length - intCount);
            return string.Join(strSeparator, astrTokens, intStart, astrTokens.Length - intStart);
        }
    }
}
