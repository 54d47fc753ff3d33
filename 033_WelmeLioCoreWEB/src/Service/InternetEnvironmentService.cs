using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB.Service
{
    public class InternetEnvironmentService : IInternetEnvironmentService
    {
        /// <summary>
        /// Starts empty, so calls go direct until settings are loaded.
        /// </summary>
        public ProxyConfig ProxyConfig { get; set; } = ProxyConfig.Empty;
    }
}
