using System;
using System.IO;
using WelmeLio.Windows.COMWrapper.Word;
using WelmeLio.Windows.COMWrapper.Word.Common;

namespace HTMLCleaner.Engine.Word
{
    /// <summary>
    /// Converts Word documents to HTML pages through Word automation and keeps them in a cache
    /// folder; a page newer than its document is reused without starting a conversion.
    /// </summary>
    public class WordCache
    {
        private readonly string _strCacheDirectory;
        private WordApplication _wordApplication;

        public WordCache(string strCacheDirectory)
        {
            _strCacheDirectory = strCacheDirectory;
        }

        public void WordStart()
        {
            Directory.CreateDirectory(_strCacheDirectory);

            _wordApplication = WordMacro.Create();
            if (_wordApplication == null) throw new InvalidOperationException("Word is not available");

            _wordApplication.Visible = false;
        }

        /// <summary>
        /// Returns the cached page of the document; strCacheName names the page, so documents with
        /// the same file name in different folders get different pages.
        /// </summary>
        public string ProcessDocument(string strDocumentFile, string strCacheName)
        {
            var strPageFile = Path.Combine(_strCacheDirectory, MakeCacheName(strCacheName) + ".htm");

            if (File.Exists(strPageFile) && File.GetLastWriteTimeUtc(strPageFile) >= File.GetLastWriteTimeUtc(strDocumentFile))
            {
                return strPageFile;
            }

            var wordDocument = _wordApplication.Documents.Open(Path.GetFullPath(strDocumentFile));
            try
            {
                wordDocument.SaveAsHTML(strPageFile);
            }
            finally
            {
                wordDocument.Close(false);
            }

            return strPageFile;
        }

        public void WordStop()
        {
            if (_wordApplication != null)
            {
                _wordApplication.Quit();
                _wordApplication = null;
            }
        }

        private static string MakeCacheName(string strCacheName)
        {
            var chars = Path.GetFullPath(strCacheName).ToCharArray();

            for (int i = 0; i < chars.Length; i++)
            {
                if (!char.IsLetterOrDigit(chars[i])) chars[i] = '_';
            }

            return new string(chars);
        }
    }
}
