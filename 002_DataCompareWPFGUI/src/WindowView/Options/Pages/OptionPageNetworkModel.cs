using DataCompare.WPFGUI.WindowView.Options.Pages.Shared;

namespace DataCompare.WPFGUI.WindowView.Options.Pages
{
    /// <summary>
    /// The options page for the network connection.
    /// </summary>
    public class OptionPageNetworkModel : OptionPageBase
    {
        public OptionPageNetworkModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
        {
        }

        public override string Title => "Network Settings";
    }
}
