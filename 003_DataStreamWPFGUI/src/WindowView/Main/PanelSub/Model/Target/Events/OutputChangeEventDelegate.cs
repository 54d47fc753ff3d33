/*
 * Handler signature for output changes, raised with the output tree root as sender.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target.Events
{
    public delegate void OutputChangeEventDelegate(OutputTreeRoot sender, OutputChangeEventArgs args);
}
