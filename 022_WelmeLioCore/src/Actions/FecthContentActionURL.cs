/*
 * Downloads a resource through ResourceFetch into a ResultText and copies the response URL, page
 * text and headers into a new FetchContentResult. The ResourceFetch is built with the monitor and
 * the IncludeHeaders flag while holding _objLock, the same lock Abandon takes to call Abort and
 * clear the field. Execute clears the field in its finally block, so an Abandon that comes after
 * the fetch ends finds null and does nothing.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Resource;

namespace WelmeLio.Core.Actions
{

    //=============================================================================
    /// <summary>
    ///     Defines the <see cref="FecthContentActionURL" />
    /// </summary>
    public class FecthContentActionURL : IAsynAction<FetchContentParams, FetchContentResult>
    {
        #region Fields

        /// <summary>
        ///     Defines the _objLock
        /// </summary>
        private readonly object _objLock = new object();

        /// <summary>
        ///     Defines the _resourceFetch
        /// </summary>
        private ResourceFetch _resourceFetch = null;

        #endregion

        #region Methods

        /// <summary>
        /// The Initialise
        /// </summary>
        /// <param name="monitor">The monitor<see cref="AsyncWorker.Monitor{FetchContentParams, FetchContentResult}"/></param>
        public void Initialise(Monitor<FetchContentParams, FetchContentResult> monitor)
        {
        }

        /// <summary>
        /// The Execute
        /// </summary>
        /// <param name="monitor">The monitor<see cref="AsyncWorker.Monitor{FetchContentParams, FetchContentResult}"/></param>
        public void Execute(Monitor<FetchContentParams, FetchContentResult> monitor)
        {
            monitor.SetMessageTemplate("Downloading '" + monitor.Parameter.SourcePath + "'");
            monitor.Result = new FetchContentResult();
            try
            {
                ResultText textFetch = new ResultText();

                lock (_objLock)
                {
                    _resourceFetch = new ResourceFetch(monitor);
                    _resourceFetch.IncludeHeaders = monitor.Parameter.IncludeHeaders;
                }
                // Fetch runs outside the lock, so Abandon can take the lock and call Abort while
                // the download is still running.
                _resourceFetch.Fetch(monitor.Parameter.SourcePath, textFetch);

                // The path is taken from textFetch.ResponseURL, not from the parameter, and the
                // closing message reports this value.
                monitor.Result.SourcePath = textFetch.ResponseURL;
                monitor.Result.SourceText = textFetch.GetPage();
                monitor.Result.Headers = textFetch.Headers;
            }
            finally
            {
                // The field is cleared under the lock so that a later Abandon does not call Abort
                // on a fetch that has already finished.
                lock (_objLock) { _resourceFetch = null; }
            }
            // This is reached only if Fetch and the result copies did not throw.
            monitor.SetMessageTemplate("Downloaded '" + monitor.Result.SourcePath + "'");
        }

        /// <summary>
        /// The Abandon
        /// </summary>
        public void Abandon()
        {
            lock (_objLock)
            {
                if (_resourceFetch != null)
                {
                    _resourceFetch.Abort();
                    _resourceFetch = null;
                }
            }
        }

        #endregion
    }

}
