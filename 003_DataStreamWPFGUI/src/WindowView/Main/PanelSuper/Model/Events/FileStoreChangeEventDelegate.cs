/*
 * Handler signature for file store changes; unlike the tree events, the sender is an untyped
 * object.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
    public delegate void FileStoreChangeEventDelegate(object sender, FileStoreChangeEventArgs fcaInfo);
}
