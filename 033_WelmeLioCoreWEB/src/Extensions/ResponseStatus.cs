namespace WelmeLio.Core.WEB.Extensions
{
    /// <summary>
    /// The outcome of one network request, as recorded by the traffic monitor.
    /// </summary>
    public enum ResponseStatus
    {
        Success,
        Failed,
        Timeout,
        NoConnection,
        ProtocolError,
        Cancelled
    }
}
