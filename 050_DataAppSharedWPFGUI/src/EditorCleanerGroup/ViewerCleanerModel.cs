namespace DataApp.Shared.WPFGUI.EditorCleanerGroup
{
    public class ViewerCleanerModel
    {
    }
}
