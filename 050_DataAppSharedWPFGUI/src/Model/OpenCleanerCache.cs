namespace DataApp.Shared.WPFGUI.Model
{
    public class OpenCleanerCache
    {
    }
}
