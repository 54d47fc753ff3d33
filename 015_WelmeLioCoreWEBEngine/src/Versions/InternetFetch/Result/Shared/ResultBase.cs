using System;
using System.Net;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared
{
    /// <summary>
    /// What every result of a fetch task holds: the address asked for, the HTTP status and the
    /// times the fetch started and completed.
    /// </summary>
    public abstract class ResultBase
    {
        private readonly string _strURL;

        protected ResultBase(IResourceReader resourceReader)
        {
            // The reader is closed when the task ends, so its address is kept now. A failure before
            // the reader was made leaves no reader, and no address.
            _strURL = resourceReader?.URL;
        }

        public string URL
        {
            get { return _strURL; }
        }

        public HttpStatusCode? HTTPResult { get; protected internal set; }

        public DateTime? Started { get; protected internal set; }

        public DateTime? Complete { get; protected internal set; }
    }
}
