namespace DataStream.WPFGUI.WindowView.Options
{
    public class WindowOptionsModel
    {
    }
}
