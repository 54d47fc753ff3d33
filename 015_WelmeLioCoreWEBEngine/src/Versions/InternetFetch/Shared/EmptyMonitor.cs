using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Shared
{
    /// <summary>
    /// The monitor of a task that nobody tracks: its messages go nowhere.
    /// </summary>
    internal class EmptyMonitor : ISiteFetchTaskMonitor
    {
        public static readonly EmptyMonitor Monitor = new EmptyMonitor();

        private EmptyMonitor()
        {
        }

        public void UpdateMessage(string strMessage)
        {
        }
    }
}
