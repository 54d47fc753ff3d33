namespace DataStream.WPFGUI.WindowView.Main.Page.Start
{
    public class PageStartModel
    {
    }
}
