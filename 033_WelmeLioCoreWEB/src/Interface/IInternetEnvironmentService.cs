using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB.Interface
{
    /// <summary>
    /// The proxy settings every web call of the application goes through.
    /// </summary>
    public interface IInternetEnvironmentService : IService
    {
        ProxyConfig ProxyConfig { get; set; }
    }
}
