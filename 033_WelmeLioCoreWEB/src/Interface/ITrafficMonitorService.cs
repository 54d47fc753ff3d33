using WelmeLio.Core.WEB.Extensions;

namespace WelmeLio.Core.WEB.Interface
{
    public enum InternetStatus
    {
        Unknown,
        Connected,
        Disconnected
    }

    /// <summary>
    /// Keeps the state of the internet connection from the outcome of recent requests.
    /// </summary>
    public interface ITrafficMonitorService
    {
        InternetStatus UpdateInternetStatus(bool forceCheck);

        bool AddSample(ResponseStatus responseStatus);
    }
}
