using DataCompare.WPFGUI.WindowView.Options.Pages.Shared;

namespace DataCompare.WPFGUI.WindowView.Options.Pages
{
    /// <summary>
    /// The options page for the default file format.
    /// </summary>
    public class OptionPageFormatModel : OptionPageBase
    {
        public OptionPageFormatModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
        {
        }

        public override string Title => "Format Settings";
    }
}
