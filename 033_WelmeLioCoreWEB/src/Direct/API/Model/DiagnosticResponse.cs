using System;
using System.Net;

namespace WelmeLio.Core.WEB.Direct.API.Model
{
    /// <summary>
    /// What one diagnosed web call got back: the HTTP status, the raw reply, and the error if the
    /// call failed.
    /// </summary>
    public class DiagnosticResponse
    {
        /// <summary>
        /// 0 when no reply came back at all (no connection, name not resolved, time-out).
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public string ContentType { get; set; }

        public string Response { get; set; }

        public Exception Error { get; set; }

        public bool IsResponseHTML
        {
            get { return ContentType != null && ContentType.IndexOf("html", StringComparison.OrdinalIgnoreCase) >= 0; }
        }

        /// <summary>
        /// A readable account of the failure: the status when there was a reply, then the error.
        /// </summary>
        public string Message()
        {
            string strMessage = StatusCode == 0 ? "No reply." : string.Format("{0} ({1}) {2}", StatusCode, (int)StatusCode, StatusDescription);
            if (Error != null)
                strMessage += Environment.NewLine + Error.Message;
            return strMessage;
        }
    }
}
