/*
 * Handler signature for file changes, raised with the store tree root as sender.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
    public delegate void FileChangeEventDelegate(StoreTreeRoot sender, FileChangeEventArgs args);
}
