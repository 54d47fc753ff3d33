namespace DataStream.WPFGUI.WindowView.Main.Control
{
    public class Popup_CurrentProcessModel
    {
    }
}
