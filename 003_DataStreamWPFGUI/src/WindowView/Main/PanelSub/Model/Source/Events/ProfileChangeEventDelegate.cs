/*
 * Handler signature for profile changes, raised with the profile tree root as sender.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source.Events
{
    public delegate void ProfileChangeEventDelegate(ProfileTreeRoot sender, ProfileChangeEventArgs args);
}
