/*
 * Downloads one file for an async worker. Execute sends a GET with default credentials, an
 * optional proxy and a 60-second timeout, creates the target folder, and streams the reply into a
 * file named from the reply's Content-Disposition or from the default name, reporting progress in
 * percent. The request is held in a field only while Execute runs, so that Abandon can abort it.
 * Errors are not caught here and propagate to the worker.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mime;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB.Action
{
    /// <summary>
    /// Downloads SourceURL into TargetFolder under the file name that the reply's Content-Disposition
    /// gives (DefaultFileName when it gives none); the file's full path is the
    /// result. The file is kept as sent (an end marker, if any, is checked by the caller).
    /// </summary>
    public class AsyncOnlineDownload : IAsynAction<AsyncOnlineDownloadParams, AsyncOnlineDownloadResult>
    {
        private const int TIMEOUT = 60;

        private HttpWebRequest _request;

        public void Initialise(Monitor<AsyncOnlineDownloadParams, AsyncOnlineDownloadResult> monitor)
        {
            // Progress is counted in percent of the reply's length.
            monitor.Initialise(100);
        }

        public void Execute(Monitor<AsyncOnlineDownloadParams, AsyncOnlineDownloadResult> monitor)
        {
            AsyncOnlineDownloadParams download = monitor.Parameter;
            string strFileName;

            try
            {
                _request = (HttpWebRequest)WebRequest.Create(new Uri(download.SourceURL));
                if (!ProxyConfig.IsNullOrEmpty(download.ProxyConfig))
                {
                    _request.Proxy = new WebProxy(new UriBuilder(download.ProxyConfig.Location) { Port = download.ProxyConfig.Port }.Uri, download.ProxyConfig.BypassLocal)
                    {
                        Credentials = CredentialCache.DefaultCredentials
                    };
                }
                _request.Credentials = CredentialCache.DefaultCredentials;
                // 60 × 1000 ms, both for the request and for each read or write on the reply
                // stream.
                _request.Timeout = TIMEOUT * 1000;
                _request.ReadWriteTimeout = TIMEOUT * 1000;

                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(download.TargetFolder);
                using (var response = (HttpWebResponse)_request.GetResponse())
                using (Stream stmSource = response.GetResponseStream())
                using (var stmTarget = new FileStream(strFileName = Path.Combine(download.TargetFolder, ReplyFileName(response) ?? download.DefaultFileName), FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    long lngLength = response.ContentLength;
                    byte[] buffer = new byte[65536];
                    long lngRead = 0;
                    int nRead;
                    // Copies in 64 KiB blocks until Read returns 0 at the end of the stream.
                    while ((nRead = stmSource.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        stmTarget.Write(buffer, 0, nRead);
                        lngRead += nRead;
                        // ContentLength is -1 when the reply gives no length, and then no progress
                        // is reported; for example, 32768 of 65536 bytes gives 32768 × 100 / 65536
                        // = 50.
                        if (lngLength > 0)
                            monitor.UpdateProgress((int)(lngRead * 100 / lngLength));
                    }
                }
            }
            finally
            {
                _request = null;
            }

            // Reached only when the copy completed without an exception, so strFileName is then
            // assigned.
            monitor.Result = new AsyncOnlineDownloadResult { FileName = strFileName };
        }

        private static string ReplyFileName(WebResponse response)
        {
            string strDisposition = response.Headers["Content-Disposition"];
            // Path.GetFileName drops any directory part of the sent name, so the file stays in
            // TargetFolder; a header without a file name gives null here, and the default name is
            // used.
            return string.IsNullOrEmpty(strDisposition) ? null : Path.GetFileName(new ContentDisposition(strDisposition).FileName);
        }

        public void Abandon()
        {
            _request?.Abort();
        }
    }
}
