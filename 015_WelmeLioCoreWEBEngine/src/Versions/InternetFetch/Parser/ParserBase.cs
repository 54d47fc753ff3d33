using System;
using System.Text;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser
{
    /// <summary>
    /// Reads the content of an open binary reader for a fetch result.
    /// </summary>
    public abstract class ParserBase : IDisposable
    {
        private readonly IResourceReaderBinary _resourceReader;
        private bool _bDisposed;

        protected ParserBase(IResourceReaderBinary resourceReader)
        {
            _resourceReader = resourceReader;
        }

        ~ParserBase()
        {
            DisposeObject(false);
        }

        protected IResourceReaderBinary ResourceReader
        {
            get { return _resourceReader; }
        }

        protected bool Disposed
        {
            get { return _bDisposed; }
        }

        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeObject(bool bDirectCall)
        {
            _bDisposed = true;
        }

        /// <summary>
        /// Finds the encoding of the content and leaves the stream at its start again.
        /// </summary>
        public abstract Encoding DetectEncoding(StreamRollback streamRollback, Encoding encodingDefault);
    }
}
