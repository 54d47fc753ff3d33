/*
 * Contract for handing out a proxy configuration, flagging a swap, and recording each use's
 * success or error.
 */
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB.ProxyManager.Interface
{
    public interface IProxyManager
    {
        ProxyConfig FetchProxy(out bool proxySwapped);
        void RecordSuccess(ProxyConfig proxyConfig);
        void RecordError(ProxyConfig proxyConfig);
    }
}
