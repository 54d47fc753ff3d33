/*
 * Runs one request and reply exchange for an async worker. Execute hands the URL, the monitor's
 * parameter and a retry count to CallHelper.ExecuteRetry together with a shared XML API call, and
 * stores what it returns as the monitor's result. Initialise sets no progress range, and Abandon
 * aborts the shared API call to interrupt a running Execute.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Core.WEB.Direct.API.Helper;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB.Action
{
    /// <summary>
    /// Posts the task's parameter as XML to one URL and makes the XML reply its result.
    /// </summary>
    public class AsyncOnlineAction<TRequest, TResponse> : IAsynAction<TRequest, TResponse>
    {
        private const int TIMEOUT = 20;
        private const int RETRY_COUNT = 5;

        /// <summary>
        /// Created once per action with the timeout and proxy, and reused by every Execute.
        /// </summary>
        private readonly APICallXML _apiCall;
        private readonly string _strURL;

        public AsyncOnlineAction(string strURL, ProxyConfig proxyConfig)
        {
            _strURL = strURL;
            _apiCall = new APICallXML(TIMEOUT, proxyConfig);
        }

        public void Initialise(Monitor<TRequest, TResponse> monitor)
        {
        }

        public void Execute(Monitor<TRequest, TResponse> monitor)
        {
            monitor.Result = CallHelper.ExecuteRetry<TRequest, TResponse>(_apiCall, "POST", _strURL, monitor.Parameter, RETRY_COUNT);
        }

        public void Abandon()
        {
            _apiCall.Abort();
        }
    }
}
