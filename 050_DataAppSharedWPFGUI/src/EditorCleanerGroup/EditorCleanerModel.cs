namespace DataApp.Shared.WPFGUI.EditorCleanerGroup
{
    public class EditorCleanerModel
    {
    }
}
