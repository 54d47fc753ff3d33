namespace DataApp.Shared.WPFGUI.EditorCleanerGroup.Interface
{
    /// <summary>
    /// The page holding a cleaner editor; told when the cleaner changes.
    /// </summary>
    public interface IEditCleanerParent
    {
        void CleanerChanged(EditorCleanerModel editorCleanerModel);
    }
}
