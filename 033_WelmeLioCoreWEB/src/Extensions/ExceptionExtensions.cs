/*
 * Turns an exception from a network request into a single ResponseStatus value. It reads
 * WebException.Status first and then falls back on the exception's type, so the caller gets one
 * status for each failure.
 */
using System;
using System.Net;

namespace WelmeLio.Core.WEB.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Sorts a failed request by its cause; anything that is not a known network failure is
        /// Failed.
        /// </summary>
        public static ResponseStatus ProcessNetError(this Exception errorProcess)
        {
            if (errorProcess is WebException webException)
            {
                // A WebException with a status not listed here, such as SendFailure or
                // TrustFailure, leaves the switch and ends as Failed below.
                switch (webException.Status)
                {
                    case WebExceptionStatus.Timeout:
                        return ResponseStatus.Timeout;
                    case WebExceptionStatus.NameResolutionFailure:
                    case WebExceptionStatus.ProxyNameResolutionFailure:
                    case WebExceptionStatus.ConnectFailure:
                        return ResponseStatus.NoConnection;
                    // ProtocolError means a reply did arrive but carried an error status, so it is
                    // kept apart from NoConnection.
                    case WebExceptionStatus.ProtocolError:
                        return ResponseStatus.ProtocolError;
                    case WebExceptionStatus.RequestCanceled:
                        return ResponseStatus.Cancelled;
                }
            }

            // A TimeoutException is not a WebException, so it needs its own test to map to
            // Timeout.
            if (errorProcess is TimeoutException) return ResponseStatus.Timeout;

            return ResponseStatus.Failed;
        }
    }
}
