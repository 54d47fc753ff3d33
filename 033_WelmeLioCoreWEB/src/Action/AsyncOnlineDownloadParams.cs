/*
 * Input for an asynchronous online download: source URL, target folder, default file name, end
 * marker and proxy configuration.
 */
namespace WelmeLio.Core.WEB.Action
{
    public class AsyncOnlineDownloadParams
    {
        public string SourceURL { get; set; }
        public string TargetFolder { get; set; }
        public string DefaultFileName { get; set; }
        public string EndMarker { get; set; }
        public ProxyManager.Model.ProxyConfig ProxyConfig { get; set; }
    }
}
