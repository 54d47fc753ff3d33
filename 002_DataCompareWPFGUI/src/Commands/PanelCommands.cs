/*
 * Defines routed commands that step through matching cells and apply or refresh the current
 * panel's activity. Each is a static field built with a display name, a "Panel : Action" label and
 * this class as owner.
 */
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    public static class PanelCommands
    {
        /// <summary>
        /// The four Move commands find the first, previous, next or last matching cell. Their image
        /// keys pair first with last and previous with next.
        /// </summary>
        public static RoutedVALMEMEXCommand PanelMoveFirst = new("Find First Match", "Panel : Move - First", typeof(PanelCommands))
        {
            ImageResource = "action-goto-first-filled",
            HelpText = "Find the first matching cell."
        };
        public static RoutedVALMEMEXCommand PanelMovePrevious = new("Find Previous Match", "Panel : Move - Previous", typeof(PanelCommands))
        {
            ImageResource = "media-goto-previous",
            HelpText = "Find the previous matching cell."
        };
        public static RoutedVALMEMEXCommand PanelMoveNext = new("Find Next Match", "Panel : Move - Next", typeof(PanelCommands))
        {
            ImageResource = "media-goto-next",
            HelpText = "Find the next matching cell."
        };
        public static RoutedVALMEMEXCommand PanelMoveLast = new("Find Last Match", "Panel : Move - Last", typeof(PanelCommands))
        {
            ImageResource = "action-goto-last-filled",
            HelpText = "Find the last matching cell."
        };
        /// <summary>
        /// Update Selected and Update All share one image and differ only in scope, the selection
        /// or the whole document, as their help text states.
        /// </summary>
        public static RoutedVALMEMEXCommand PanelUpdateSelected = new("Update Current Selection", "Panel : Update Selected", typeof(PanelCommands))
        {
            ImageResource = "execute",
            HelpText = "Update the selected with the current Panels activity."
        };
        public static RoutedVALMEMEXCommand PanelUpdateAll = new("Update Current Document", "Panel : Update All", typeof(PanelCommands))
        {
            ImageResource = "execute",
            HelpText = "Update the document with the current Panels activity."
        };
        /// <summary>
        /// Refresh reuses the "find" image instead of "execute".
        /// </summary>
        public static RoutedVALMEMEXCommand PanelRefresh = new("Refresh Current", "Panel : Refresh", typeof(PanelCommands))
        {
            ImageResource = "find",
            HelpText = "Refresh the document with the current Panels activity."
        };
    }
}
