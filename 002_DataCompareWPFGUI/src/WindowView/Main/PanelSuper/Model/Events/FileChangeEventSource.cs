/*
 * Delegate types for file change events raised with a store tree root and for file store change
 * events.
 */
namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
    public delegate void FileChangeEventDelegate(StoreTreeRoot sender, FileChangeEventArgs args);
    public delegate void FileStoreChangeEventDelegate(object sender, FileStoreChangeEventArgs fcaInfo);
}
