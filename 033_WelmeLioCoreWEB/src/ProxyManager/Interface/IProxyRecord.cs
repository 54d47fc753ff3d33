/*
 * Read-only proxy description: location and port, local bypass flag, credentials, rotation basis
 * with its value, and retry count.
 */
using WelmeLio.Core.WEB.ProxyManager.Constant;

namespace WelmeLio.Core.WEB.ProxyManager.Interface
{
    public interface IProxyRecord
    {
        string Location { get; }
        int Port { get; }
        bool BypassLocal { get; }
        string UserName { get; }
        string Password { get; }
        RotationType RotationBasis { get; }
        int RotationValue { get; }
        int RetryCount { get; }
    }
}
