namespace DataStream.WPFGUI.WindowView.Main.Page.EditJob
{
    public class PageEditorJobModel
    {
    }
}
