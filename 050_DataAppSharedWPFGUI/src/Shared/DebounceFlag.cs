namespace DataApp.Shared.WPFGUI.Shared
{
    public class DebounceFlag
    {
    }
}
