// Stands in for the online licence and version service (WelmeLio's web API), which can't be had here.
// It listens on this machine only (the WELMELIO_ONLINE_SERVICE setting, default http://127.0.0.1:47110/)
// and refuses every call with 403 Forbidden, so no licence, token or version is ever granted.
using System;
using System.Net;
using System.Threading;

namespace WelmeLio.Stubs.OnlineLicenceService
{
    public sealed class OnlineLicenceServiceStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public OnlineLicenceServiceStandIn(string prefix = null)
        {
            prefix = prefix ?? Environment.GetEnvironmentVariable("WELMELIO_ONLINE_SERVICE") ?? "http://127.0.0.1:47110/";
            if (!new Uri(prefix).IsLoopback)
                throw new ArgumentException("The stand-in only listens on this machine.", nameof(prefix));

            _listener.Prefixes.Add(prefix.TrimEnd('/') + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public int Refused { get; private set; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = _listener.GetContext();
                    Refused++;
                    context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                    context.Response.Close();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
