namespace DataApp.Shared.WPFGUI.Model
{
    public class OpenCleanerHandle : System.IDisposable
    {
        public void Dispose()
        {
        }
    }
}
