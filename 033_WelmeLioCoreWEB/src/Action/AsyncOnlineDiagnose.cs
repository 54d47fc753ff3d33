/*
 * Performs an XML POST for diagnosis. Execute builds the web request itself with default
 * credentials, an optional proxy and a 20-second timeout, serialises the monitor's parameter into
 * the body, and records status, content type and reply text in a DiagnosticResponse. Failures are
 * stored in the result's Error instead of being thrown, and when a WebException carries an HTTP
 * reply, that reply is read as well. The request is held in a field only while Execute runs, so
 * that Abandon can abort it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.WEB.Direct.API.Model;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB.Action
{
    /// <summary>
    /// Makes the same XML post as AsyncOnlineAction, but keeps whatever comes back (status, reply
    /// text, error) for display instead of reading it as a reply object.
    /// </summary>
    public class AsyncOnlineDiagnose<TRequest> : IAsynAction<TRequest, DiagnosticResponse>
    {
        private const int TIMEOUT = 20;

        private readonly string _strURL;
        private readonly ProxyConfig _proxyConfig;
        /// <summary>
        /// Non-null only during Execute, so Abandon has something to abort; cleared in finally, so
        /// a later Abandon does nothing.
        /// </summary>
        private HttpWebRequest _request;

        public AsyncOnlineDiagnose(string strURL, ProxyConfig proxyConfig)
        {
            _strURL = strURL;
            _proxyConfig = proxyConfig;
        }

        public void Initialise(Monitor<TRequest, DiagnosticResponse> monitor)
        {
        }

        public void Execute(Monitor<TRequest, DiagnosticResponse> monitor)
        {
            var diagnosis = new DiagnosticResponse();
            try
            {
                _request = (HttpWebRequest)WebRequest.Create(new Uri(_strURL));
                if (!ProxyConfig.IsNullOrEmpty(_proxyConfig))
                {
                    // The proxy address is Location with Port substituted, and BypassLocal decides
                    // whether local addresses skip the proxy.
                    _request.Proxy = new WebProxy(new UriBuilder(_proxyConfig.Location) { Port = _proxyConfig.Port }.Uri, _proxyConfig.BypassLocal)
                    {
                        Credentials = CredentialCache.DefaultCredentials
                    };
                }
                _request.Credentials = CredentialCache.DefaultCredentials;
                // TIMEOUT is in seconds: 20 × 1000 gives 20000 ms, both for the whole request and
                // for each stream read or write.
                _request.Timeout = TIMEOUT * 1000;
                _request.ReadWriteTimeout = TIMEOUT * 1000;
                _request.ContentType = "text/xml";
                _request.Method = "POST";

                // The body stream is closed before GetResponse is called, which completes the
                // request body.
                using (Stream stmRequest = _request.GetRequestStream())
                    XmlSerialization.SerializeXmlToStream(monitor.Parameter, stmRequest);

                using (var response = (HttpWebResponse)_request.GetResponse())
                    ReadResponse(response, diagnosis);
            }
            catch (WebException expWeb)
            {
                // A reply with an error status still carries its body, which is what is diagnosed.
                diagnosis.Error = expWeb;
                // Timeouts, aborts and name-resolution failures carry no response, so for those
                // only Error is set.
                if (expWeb.Response is HttpWebResponse response)
                {
                    using (response)
                        ReadResponse(response, diagnosis);
                }
            }
            catch (Exception expError)
            {
                // Any other failure, such as an invalid URL or a serialisation error, is recorded
                // too, so the caller gets a result instead of an exception.
                diagnosis.Error = expError;
            }
            finally
            {
                _request = null;
            }

            monitor.Result = diagnosis;
        }

        public void Abandon()
        {
            _request?.Abort();
        }

        private static void ReadResponse(HttpWebResponse response, DiagnosticResponse diagnosis)
        {
            diagnosis.StatusCode = response.StatusCode;
            diagnosis.StatusDescription = response.StatusDescription;
            diagnosis.ContentType = response.ContentType;
            using (Stream stmResponse = response.GetResponseStream())
            {
                // The body is decoded as UTF-8 whatever charset ContentType names, and Response is
                // left unset when there is no stream.
                if (stmResponse != null)
                {
                    using (var reader = new StreamReader(stmResponse, Encoding.UTF8))
                        diagnosis.Response = reader.ReadToEnd();
                }
            }
        }
    }
}
