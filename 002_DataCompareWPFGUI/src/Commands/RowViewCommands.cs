/*
 * Defines two routed commands that freeze and unfreeze rows in the view, each built with a name, a
 * "Rows View:" label and this class as owner.
 */
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    // Rows View commands
    public static class RowViewCommands
    {
        /// <summary>
        /// Unfreeze uses the freeze image key with a cancel suffix.
        /// </summary>
        public static RoutedVALMEMEXCommand RowsViewFreeze = new("Freeze Row", "Rows View: Freeze", typeof(RowViewCommands))
        {
            ImageResource = "danger-cold",
            HelpText = ""
        };
        public static RoutedVALMEMEXCommand RowsViewUnFreeze = new("Unfreeze Rows", "Rows View: Unfreeze", typeof(RowViewCommands))
        {
            ImageResource = "danger-cold-cancel",
            HelpText = ""
        };
    }
}
