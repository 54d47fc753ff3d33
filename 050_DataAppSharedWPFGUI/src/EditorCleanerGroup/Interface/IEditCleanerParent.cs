namespace DataApp.Shared.WPFGUI.EditorCleanerGroup.Interface
{
    public interface IEditCleanerParent
    {
    }
}
